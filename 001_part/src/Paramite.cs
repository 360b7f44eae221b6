/*
 * Runs one paramite creature as a Character subclass. Start registers an enter/execute/exit triple
 * for each state with the inherited state machine. Each tick the Execute callbacks check the
 * player (App.abe), meat and other paramites, and pick the next state through the GoTo* decision
 * methods. The "Brainless" states play one animation (turn, pump, pounce, jump, hiss, eat, step);
 * when it ends they run a queued state or dispatch on m_eExitState through ProcessExitState, so a
 * caller must enqueue a state or set m_eExitState right after entering one. m_eBrain holds the
 * broad mode that music cues, damage scaling and pounce follow-up read. Update rebuilds groups of
 * nearby paramites from the static list, and StoreState/RestoreState copy runtime fields through
 * the nested ParamiteObjectState.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Paramite : Character, AIMessageDamage
{
	/// <summary>
	/// Broad behaviour mode, set by the Enter methods and several GoTo methods. Update reads it for
	/// music cues, Kill for damage, BrainlessPounceExecute for the follow-up, GoToChase to count
	/// chasers in the group, and DisturbedByParamite to skip paramites still dropping.
	/// </summary>
	public enum ParamiteBrain
	{
		Death,
		Stung,
		Follow,
		Flee,
		Cornered,
		Chase,
		Drop,
		Search,
		Eat,
		Hive
	}

	/// <summary>
	/// Selects which follow boundary ResizeFollowRanges moves to the current distance from Abe; the
	/// other boundary goes back to its Start value.
	/// </summary>
	private enum ResizeType
	{
		Idle,
		Flee
	}

	/// <summary>
	/// Distance bands tested by WithinRange. FollowFleeOut is the midpoint of the flee and idle
	/// ranges; FollowBetweenFleeIdle is the ring between them.
	/// </summary>
	private enum FollowRange
	{
		FollowFlee,
		FollowIdle,
		FollowFleeOut,
		FollowBetweenFleeIdle
	}

	public enum Direction
	{
		Left,
		Right
	}

	/// <summary>
	/// SetMovementSpeedPreset maps these to animator speed 0, 1 and 2; the blend helpers then move
	/// the speed between those values.
	/// </summary>
	private enum MovementSpeedPreset
	{
		Walk,
		Run,
		FastRun
	}

	/// <summary>
	/// Member names double as animator parameter names: SetAnimatorFlag passes ToString() as the
	/// trigger name and Awake copies the names into m_astrAnimatorFlags, so renaming a member needs
	/// the matching animator parameter renamed. None and NumItems are skipped and are not
	/// parameters.
	/// </summary>
	public enum AnimatorFlag
	{
		None,
		tIdle,
		tMovement,
		tTurn,
		tPump,
		tUnpump,
		tHiss,
		tHissAny,
		tPounce,
		tJump,
		tDropDown,
		tDropDownLandLeft,
		tDropDownLandRight,
		tEat,
		tEatStop,
		tScratch,
		tDeathBees,
		tDeathImpender,
		NumItems
	}

	/// <summary>
	/// The decision method ProcessExitState calls when a Brainless state finishes and no state is
	/// queued.
	/// </summary>
	public enum ExitState
	{
		GoToFollow,
		GoToFollowFlee,
		GoToCornered,
		GoToChase,
		GoToChaseInitial,
		GoToChasePause,
		GoToEat,
		GoToSearch,
		GoToStartPosition,
		GoToHive
	}

	/// <summary>
	/// Snapshot of the paramite's runtime fields for save/load. A new field has to be added in four
	/// places that must agree: this class, the copy constructor, IO (at a fixed position), and both
	/// StoreState and RestoreState.
	/// </summary>
	public class ParamiteObjectState : Character.CharacterObjectState
	{
		private const int nVersion = 0;

		public Paramite.ParamiteBrain m_savedBrain;

		public Paramite.ExitState m_savedExitState;

		public int m_savedBeesAttackingParamite;

		public TimerState m_savedCorneredHissTimerState;

		public bool m_savedIsEating;

		public bool m_savedStartedFollowingAbe;

		public bool m_savedCurrentlyFollowingAbe;

		public ParamiteDisturbedEventDataState m_savedDisturbedEventDataState;

		public bool m_savedDisturbedByParamite;

		public CharacterPositionInfoState m_savedAbePositionInfo;

		public ParamiteWebState m_savedParamiteWebState;

		public TimerState m_savedSearchRandomisationTimerState;

		public bool m_savedSearchStarted;

		public bool m_savedCantReachLastAbePosition;

		public TimerState m_savedSearchTimeoutTimerState;

		public TimerState m_savedSearchSpeedReductionTimer;

		public float m_savedSearchWalkRange;

		public float m_savedLastAbePosition;

		public Paramite.Direction m_savedSideOfAbeBeforePounce;

		public float m_savedDistancePounceStarted;

		public TimerState m_cSavedChaseDelayTimerState;

		public bool m_bSavedReachedHivePosition;

		/// <summary>
		/// The copy constructor assigns this same list reference, so a clone and its source share
		/// one list object.
		/// </summary>
		public List<int> m_lstSavedParamitesInMyGroup = new List<int>();

		public bool m_bSavedAlertedByParamite;

		public float m_fSavedCurrentHiveWalkRange;

		public bool m_bSavedHiveHasTurned;

		public TimerState m_cSavedStopEatTimer;

		public bool m_bSavedAbeCannotSurviveAttack;

		public bool m_bSavedRagdollFromAttack;

		public ParamiteObjectState()
		{
		}

		/// <summary>
		/// Used by Clone. The base(state) call copies the inherited Character fields before this
		/// body copies the paramite fields.
		/// </summary>
		private ParamiteObjectState(Paramite.ParamiteObjectState state) : base(state)
		{
			this.m_savedBrain = state.m_savedBrain;
			this.m_savedExitState = state.m_savedExitState;
			this.m_savedBeesAttackingParamite = state.m_savedBeesAttackingParamite;
			this.m_savedCorneredHissTimerState = state.m_savedCorneredHissTimerState;
			this.m_savedIsEating = state.m_savedIsEating;
			this.m_savedStartedFollowingAbe = state.m_savedStartedFollowingAbe;
			this.m_savedCurrentlyFollowingAbe = state.m_savedCurrentlyFollowingAbe;
			this.m_savedDisturbedEventDataState = state.m_savedDisturbedEventDataState;
			this.m_savedDisturbedByParamite = state.m_savedDisturbedByParamite;
			this.m_savedAbePositionInfo = state.m_savedAbePositionInfo;
			this.m_savedParamiteWebState = state.m_savedParamiteWebState;
			this.m_savedSearchRandomisationTimerState = state.m_savedSearchRandomisationTimerState;
			this.m_savedSearchStarted = state.m_savedSearchStarted;
			this.m_savedCantReachLastAbePosition = state.m_savedCantReachLastAbePosition;
			this.m_savedSearchTimeoutTimerState = state.m_savedSearchTimeoutTimerState;
			this.m_savedSearchSpeedReductionTimer = state.m_savedSearchSpeedReductionTimer;
			this.m_savedSearchWalkRange = state.m_savedSearchWalkRange;
			this.m_savedLastAbePosition = state.m_savedLastAbePosition;
			this.m_savedSideOfAbeBeforePounce = state.m_savedSideOfAbeBeforePounce;
			this.m_savedDistancePounceStarted = state.m_savedDistancePounceStarted;
			this.m_cSavedChaseDelayTimerState = state.m_cSavedChaseDelayTimerState;
			this.m_bSavedReachedHivePosition = state.m_bSavedReachedHivePosition;
			this.m_lstSavedParamitesInMyGroup = state.m_lstSavedParamitesInMyGroup;
			this.m_bSavedAlertedByParamite = state.m_bSavedAlertedByParamite;
			this.m_fSavedCurrentHiveWalkRange = state.m_fSavedCurrentHiveWalkRange;
			this.m_bSavedHiveHasTurned = state.m_bSavedHiveHasTurned;
			this.m_cSavedStopEatTimer = state.m_cSavedStopEatTimer;
			this.m_bSavedAbeCannotSurviveAttack = state.m_bSavedAbeCannotSurviveAttack;
			this.m_bSavedRagdollFromAttack = state.m_bSavedRagdollFromAttack;
		}

		public override ScriptedObjectState Clone()
		{
			return new Paramite.ParamiteObjectState(this);
		}

		/// <summary>
		/// Runs the same sequence of ref calls, so the order here is the stream layout: a version
		/// int (a local zero is written), the paramite fields, then base.IO last. A stream written
		/// in a different order would hand values to the wrong fields.
		/// </summary>
		public override void IO()
		{
			int nVersionTemp = 0;
			IOStream.IO(ref nVersionTemp);
			IOStream.IOEnum<Paramite.ParamiteBrain>(ref this.m_savedBrain);
			IOStream.IOEnum<Paramite.ExitState>(ref this.m_savedExitState);
			IOStream.IO(ref this.m_savedBeesAttackingParamite);
			App.SaveLoadSystem.IOTimerState(ref this.m_savedCorneredHissTimerState);
			IOStream.IO(ref this.m_savedIsEating);
			IOStream.IO(ref this.m_savedStartedFollowingAbe);
			IOStream.IO(ref this.m_savedCurrentlyFollowingAbe);
			App.SaveLoadSystem.IOParamiteDisturbedEventDataState(ref this.m_savedDisturbedEventDataState);
			IOStream.IO(ref this.m_savedDisturbedByParamite);
			App.SaveLoadSystem.IOCharacterPositionInfoState(ref this.m_savedAbePositionInfo);
			App.SaveLoadSystem.IOParamiteWebState(ref this.m_savedParamiteWebState);
			App.SaveLoadSystem.IOTimerState(ref this.m_savedSearchRandomisationTimerState);
			IOStream.IO(ref this.m_savedSearchStarted);
			IOStream.IO(ref this.m_savedCantReachLastAbePosition);
			App.SaveLoadSystem.IOTimerState(ref this.m_savedSearchTimeoutTimerState);
			App.SaveLoadSystem.IOTimerState(ref this.m_savedSearchSpeedReductionTimer);
			IOStream.IO(ref this.m_savedSearchWalkRange);
			IOStream.IO(ref this.m_savedLastAbePosition);
			IOStream.IOEnum<Paramite.Direction>(ref this.m_savedSideOfAbeBeforePounce);
			IOStream.IO(ref this.m_savedDistancePounceStarted);
			App.SaveLoadSystem.IOTimerState(ref this.m_cSavedChaseDelayTimerState);
			IOStream.IO(ref this.m_bSavedReachedHivePosition);
			IOStream.IO(ref this.m_lstSavedParamitesInMyGroup);
			IOStream.IO(ref this.m_bSavedAlertedByParamite);
			IOStream.IO(ref this.m_fSavedCurrentHiveWalkRange);
			IOStream.IO(ref this.m_bSavedHiveHasTurned);
			App.SaveLoadSystem.IOTimerState(ref this.m_cSavedStopEatTimer);
			IOStream.IO(ref this.m_bSavedAbeCannotSurviveAttack);
			IOStream.IO(ref this.m_bSavedRagdollFromAttack);
			base.IO();
		}

		public override SaveLoad.ClassID GetClassID()
		{
			return SaveLoad.ClassID.ParamiteObjectState;
		}
	}

	/// <summary>
	/// The transform the paramite reacts to: the player's transform, or a meat object's transform
	/// set by DisturbedByMeat. GoToEat and the eat states read it, and it becomes null when the
	/// meat object is destroyed.
	/// </summary>
	public struct DisturbedEventData
	{
		public Transform cTarget;
	}

	/// <summary>
	/// Distance the jump clip covers. BrainlessJumpEnter divides the actual displacement by the
	/// same 2.8 to scale root motion: a 4 unit jump gives a scale of about 1.43.
	/// </summary>
	private const float m_fAnimatedJumpDisplacement = 2.8f;

	private const float m_fSpeedWalk = 0f;

	private const float m_fSpeedRun = 1f;

	private const float m_fSpeedFastRun = 2f;

	/// <summary>
	/// Distance the pounce clip covers. It is used for the edge probe and motion scale in
	/// BrainlessPounceEnter and for the wall/edge probe in ChaseRunExecute.
	/// </summary>
	private const float m_fPounceDisplacement = 5.218f;

	/// <summary>
	/// Jump length ChaseRunExecute asks for. WillMakeJump copies it into m_fActualJumpDisplacement,
	/// adding one controller radius when the floor is found only that far out.
	/// </summary>
	public float m_fDesiredJumpDisplacement = 4f;

	private float m_fActualJumpDisplacement = 4f;

	public GameObject m_cWebPrefab;

	public Transform m_cWebAnchor;

	public ParamiteWeb m_cWeb;

	public Paramite.ParamiteBrain m_eBrain;

	/// <summary>
	/// Compared with m_eBrain in Update so one music event is posted per brain change, not every
	/// frame.
	/// </summary>
	private Paramite.ParamiteBrain m_eLastBrain;

	private Paramite.ExitState m_eExitState;

	private Bees m_cBeesAttacking;

	/// <summary>
	/// With the defaults, Abe within 7 on the spline makes the paramite flee, 7 to 8 keeps it idle,
	/// and beyond 8 it walks after him. ResizeFollowRanges can move both values; Start keeps the
	/// originals.
	/// </summary>
	public float m_fFollowFleeRange = 7f;

	public float m_fFollowIdleRange = 8f;

	public ParamiteHiveMarker m_cParamiteHiveMarker;

	/// <summary>
	/// Hiss wait bounds for Abe far away; CorneredIdleEnter lerps them toward the AbeClose pair as
	/// Abe nears the attack range.
	/// </summary>
	public float m_fCorneredHissWaitMin = 0.25f;

	public float m_fCorneredHissWaitMax = 0.75f;

	public float m_fCorneredHissWaitAbeCloseMin = 0.001f;

	public float m_fCorneredHissWaitAbeCloseMax = 0.01f;

	private Timer m_cCorneredHissTimer = TimerManager.GetTimer(false);

	/// <summary>
	/// Spline distance at which a cornered, chasing or following paramite pounces on Abe instead of
	/// hissing or running.
	/// </summary>
	public float m_fCorneredAttackRange = 3f;

	/// <summary>
	/// Passed to Abe.CheckIfParamiteCornered; the cornered test itself is done on the Abe side.
	/// </summary>
	public float m_fCorneredIdleRange = 5.5f;

	public float m_fEatRange = 1f;

	/// <summary>
	/// Number of full Eat animation loops BrainlessEatExecute waits for before stopping, per
	/// difficulty.
	/// </summary>
	public DifficultyValuesInt m_cEatLoops;

	/// <summary>
	/// Maximum spline distance at which DisturbedByMeat notices a piece of meat.
	/// </summary>
	public float m_fGoToMeatRange = 10f;

	private bool m_bIsEating;

	public DifficultyValuesBool m_cHissBeforeChase;

	/// <summary>
	/// Seconds ChasePauseEnter waits before GoToChase, per difficulty.
	/// </summary>
	public DifficultyValuesFloat m_cChaseDelay;

	public Timer m_cChaseDelayTimer = TimerManager.GetTimer(false);

	private bool m_bDisturbedByParamite;

	/// <summary>
	/// Abe's spline and position, copied by Update only while Abe is on this paramite's spline or
	/// the paramite is dropping. It therefore stays frozen at the last shared point, which
	/// GoToSearch uses as the search centre.
	/// </summary>
	private Character.PositionInfo m_sAbePositionInfo = default(Character.PositionInfo);

	/// <summary>
	/// Group members found by GetParamiteInGroup, including this paramite itself, so Count &gt; 1
	/// means at least one other paramite is nearby.
	/// </summary>
	private List<Character> m_lstParamitesInMyGroup = new List<Character>();

	public float m_fSearchWalkRangeMin = 3f;

	public float m_fSearchWalkRangeMax = 4f;

	public float m_fSearchTimeoutMin = 3f;

	public float m_fSearchTimeoutMax = 6f;

	/// <summary>
	/// Percent chance compared with Random.Range(0, 101), which returns 0 to 100 inclusive; 70
	/// passes on 71 of 101 values.
	/// </summary>
	public int m_nSearchRandomAnimationChance = 70;

	public float m_fSearchRandomisationCooldown = 0.05f;

	/// <summary>
	/// Shared cooldown between random hisses in both SearchWalk and HiveWalk.
	/// </summary>
	private Timer m_cRandomisationTimer = TimerManager.GetTimer(false);

	private bool m_bSearchStarted;

	/// <summary>
	/// Set when the run to Abe's last position hits a wall or edge; GoToSearch then starts
	/// searching where it stands instead of running again.
	/// </summary>
	private bool m_bCantReachLastAbePosition;

	private Timer m_cSearchTimeoutTimer = TimerManager.GetTimer(false);

	private Timer m_cSearchSpeedReductionTimer = TimerManager.GetTimer(false);

	/// <summary>
	/// Half-width of the search patrol around m_fLastAbePosition, re-rolled between the min and max
	/// on each SearchWalkEnter.
	/// </summary>
	private float m_fSearchWalkRange = 1f;

	/// <summary>
	/// A negative value means "not recorded". GoToSearch fills it from m_sAbePositionInfo only when
	/// it is negative, and GoToStartPosition resets it to -1.
	/// </summary>
	private float m_fLastAbePosition = -1f;

	/// <summary>
	/// Spline on which m_fLastAbePosition was measured. SearchWalkExecute gives up the search once
	/// the paramite is on another spline.
	/// </summary>
	private BezierSplineGO m_cLastAbeBezierSpline;

	public float m_fHiveWalkRangeMin = 2f;

	public float m_fHiveWalkRangeMax = 4f;

	/// <summary>
	/// Chance per cooldown of a random hiss while hive walking; 25 passes on 26 of 101 values.
	/// </summary>
	public int m_nHiveRandomAnimationChance = 25;

	public float m_fHiveRandomisationCooldown = 0.3f;

	/// <summary>
	/// Distance from the hive marker at which GoToHive turns around, re-rolled on each
	/// HiveWalkEnter.
	/// </summary>
	private float m_fCurrentHiveWalkRange;

	/// <summary>
	/// Set when GoToHive starts a turn, so the GoToHive call after the turn takes the walk branch
	/// even while still inside the walk range.
	/// </summary>
	private bool m_bHiveHasTurned;

	/// <summary>
	/// Which side of Abe the paramite was on when the pounce began; after landing it is compared
	/// again to see whether the pounce carried it past him.
	/// </summary>
	private Paramite.Direction m_eSideOfAbeBeforePounce;

	private float m_fDistancePounceStarted;

	/// <summary>
	/// One message object created in Start and reused by Kill; only DamageAmount changes between
	/// hits.
	/// </summary>
	private TakeDamageMessage m_cContactDamageMessage;

	public bool m_bDropsDown;

	/// <summary>
	/// Holds the AnimatorFlag names minus None and NumItems: 19 members minus 2 gives 17. Adding an
	/// enum member needs this size raised, or Awake writes past the end of the array.
	/// </summary>
	private string[] m_astrAnimatorFlags = new string[17];

	/// <summary>
	/// Every live paramite; Awake adds and OnDestroy removes. GetCharactersInGroup scans it, and 32
	/// is only the starting capacity.
	/// </summary>
	public static List<Paramite> m_lstParamites = new List<Paramite>(32);

	/// <summary>
	/// Layer-qualified state hashes compared with m_cCurrentStateInfo.nameHash and
	/// m_cNextStateInfo.nameHash to detect when a clip has reached a given state.
	/// </summary>
	private static int m_nIdleState = Animator.StringToHash("Base Layer.Idle");

	private static int m_nMovementState = Animator.StringToHash("Base Layer.Movement");

	private static int m_nTurnState = Animator.StringToHash("Base Layer.Turn");

	private static int m_nPounceState = Animator.StringToHash("Base Layer.Pounce");

	private static int m_nJumpState = Animator.StringToHash("Base Layer.Jump");

	private static int m_nEatState = Animator.StringToHash("Base Layer.Eat");

	private static int m_nPumpState = Animator.StringToHash("Pump.Pump");

	private static int m_nPumpIdleState = Animator.StringToHash("Pump.Pump Idle");

	private static int m_nUnpumpState = Animator.StringToHash("Pump.Unpump");

	private static int m_nPumpHissState = Animator.StringToHash("Pump.Hiss");

	private static int m_nDropDownState = Animator.StringToHash("Drop Down.Drop Down");

	private static int m_nLandLeftState = Animator.StringToHash("Drop Down.Land Left");

	private static int m_nLandRightState = Animator.StringToHash("Drop Down.Land Right");

	private static int m_nBeeScratchState = Animator.StringToHash("Bees.Scratch");

	private static int m_nBeeDeathState = Animator.StringToHash("Bees.Death");

	public DifficultyValuesBool m_cChaseHiss;

	/// <summary>
	/// Start values of the follow ranges. ResizeFollowRanges measures from them and resets to them,
	/// so repeated resizes never compound.
	/// </summary>
	private float m_fInitialIdleZoneSize;

	private float m_fInitialFollowIdleRange;

	private float m_fInitialFollowFleeRange;

	/// <summary>
	/// Cleared by another paramite's AddedToGroup so this paramite skips one rebuild; Update sets
	/// it back to true on that skipped frame.
	/// </summary>
	private bool m_bRecalculateGroup = true;

	/// <summary>
	/// Scratch mark for GetCharactersInGroup so a paramite is not gathered into the same group
	/// twice.
	/// </summary>
	private bool m_bInGroup;

	/// <summary>
	/// Latched when GoToFollow first accepts Abe as in reach. After that, GoToFollow no longer
	/// needs the m_fFollowStartRange and wall test, and ResetParamite clears it.
	/// </summary>
	private bool m_bStartedFollowingAbe;

	/// <summary>
	/// Read by other paramites in DisturbedByParamite: a paramite that is following Abe can set off
	/// a chase in another paramite on its spline.
	/// </summary>
	private bool m_bCurrentlyFollowingAbe;

	public float m_fFollowStartRange = 8f;

	/// <summary>
	/// Set by another paramite's AlertGroupToAbe; HiveWalkExecute reacts to it, and
	/// GoToChaseInitial clears it.
	/// </summary>
	private bool m_bAlertedByParamite;

	public bool m_bReachedHivePosition;

	private Paramite.DisturbedEventData m_sDisturbedEventData = default(Paramite.DisturbedEventData);

	/// <summary>
	/// Maximum number of paramites that can claim one piece of meat through Meat.AddDiner.
	/// </summary>
	public int m_nDinersPerMeat = 3;

	/// <summary>
	/// Makes Kill deal 100 damage to Abe. It is set by the elevator pounce in
	/// BrainlessEatStopExecute.
	/// </summary>
	private bool m_bAbeCannotSurviveAttack;

	private Timer m_cStopEatTimer = TimerManager.GetTimer(false);

	public float m_fStopEatWaitMin = 0.1f;

	public float m_fStopEatWaitMax = 1f;

	/// <summary>
	/// Makes BrainlessPounceExecute force this paramite to ragdoll 28% into the pounce clip.
	/// </summary>
	private bool m_bRagdollFromAttack;

	/// <summary>
	/// Latched in EatMoveToTargetExecute once in eat range. The paramite keeps waiting for
	/// SafeToStopMoving even if it stops facing the target or drifts out of range.
	/// </summary>
	private bool m_bHasReachedEatTarget;

	/// <summary>
	/// Registers in the static list before base.Awake. It fills m_astrAnimatorFlags in enum order,
	/// skipping None and NumItems, so the array index differs from the enum value by one.
	/// </summary>
	public override void Awake()
	{
		Paramite.m_lstParamites.Add(this);
		int nFlagIndex = 0;
		string[] names = Enum.GetNames(typeof(Paramite.AnimatorFlag));
		for (int i = 0; i < names.Length; i++)
		{
			string strFlagName = names[i];
			if (strFlagName != Paramite.AnimatorFlag.None.ToString() && strFlagName != Paramite.AnimatorFlag.NumItems.ToString())
			{
				this.m_astrAnimatorFlags[nFlagIndex] = strFlagName;
				nFlagIndex++;
			}
		}
		base.Awake();
	}

	public override void OnDestroy()
	{
		Paramite.m_lstParamites.Remove(this);
		base.OnDestroy();
	}

	/// <summary>
	/// Builds the reused contact damage message with the difficulty damage at start time, captures
	/// the initial follow ranges, and registers the states.
	/// </summary>
	public override void Start()
	{
		this.m_cContactDamageMessage = new TakeDamageMessage(TakeDamageMessage.Types.Paramite, this.m_cDamagePerHit.GetDifficultyValue(), 0f, base.transform);
		// With the defaults 8 - 7 = 1, the width of the idle ring between the flee and idle
		// ranges.
		this.m_fInitialIdleZoneSize = this.m_fFollowIdleRange - this.m_fFollowFleeRange;
		this.m_fInitialFollowIdleRange = this.m_fFollowIdleRange;
		this.m_fInitialFollowFleeRange = this.m_fFollowFleeRange;
		// The state machine finds these triples by SMStates key; any state passed to SetState,
		// EnqueueState or ReInitStateMachine in this class needs an entry here.
		Dictionary<JAWStateMachine.SMStates, JAWState> pdictJAWStates = new Dictionary<JAWStateMachine.SMStates, JAWState>(MyStateMachineComparer.Instance)
		{
			{
				JAWStateMachine.SMStates.ParamiteFollowIdle,
				new JAWState(new Action(this.FollowIdleEnter), new Action(this.FollowIdleExecute), new Action(this.FollowIdleExit))
			},
			{
				JAWStateMachine.SMStates.ParamiteFollowFlee,
				new JAWState(new Action(this.FollowFleeEnter), new Action(this.FollowFleeExecute), new Action(this.FollowFleeExit))
			},
			{
				JAWStateMachine.SMStates.ParamiteFollowFollow,
				new JAWState(new Action(this.FollowFollowEnter), new Action(this.FollowFollowExecute), new Action(this.FollowFollowExit))
			},
			{
				JAWStateMachine.SMStates.ParamiteFollowLostTarget,
				new JAWState(new Action(this.FollowLostTargetEnter), new Action(this.FollowLostTargetExecute), new Action(this.FollowLostTargetExit))
			},
			{
				JAWStateMachine.SMStates.ParamiteFollowLostTargetClearEdge,
				new JAWState(new Action(this.FollowLostTargetClearEdgeEnter), new Action(this.FollowLostTargetClearEdgeExecute), new Action(this.FollowLostTargetClearEdgeExit))
			},
			{
				JAWStateMachine.SMStates.ParamiteFollowWaitForAbe,
				new JAWState(new Action(this.FollowWaitForAbeEnter), new Action(this.FollowWaitForAbeExecute), new Action(this.FollowWaitForAbeExit))
			},
			{
				JAWStateMachine.SMStates.ParamiteFollowReturnToStartPosition,
				new JAWState(new Action(this.FollowReturnToStartPositionEnter), new Action(this.FollowReturnToStartPositionExecute), new Action(this.FollowReturnToStartPositionExit))
			},
			{
				JAWStateMachine.SMStates.ParamiteFollowReturnToFollow,
				new JAWState(new Action(this.FollowReturnToFollowEnter), new Action(this.FollowReturnToFollowExecute), new Action(this.FollowReturnToFollowExit))
			},
			{
				JAWStateMachine.SMStates.ParamiteCorneredIdle,
				new JAWState(new Action(this.CorneredIdleEnter), new Action(this.CorneredIdleExecute), new Action(this.CorneredIdleExit))
			},
			{
				JAWStateMachine.SMStates.ParamiteCorneredHiss,
				new JAWState(new Action(this.CorneredHissEnter), new Action(this.CorneredHissExecute), new Action(this.CorneredHissExit))
			},
			{
				JAWStateMachine.SMStates.ParamiteChaseRun,
				new JAWState(new Action(this.ChaseRunEnter), new Action(this.ChaseRunExecute), new Action(this.ChaseRunExit))
			},
			{
				JAWStateMachine.SMStates.ParamiteChaseLostTarget,
				new JAWState(new Action(this.ChaseLostTargetEnter), new Action(this.ChaseLostTargetExecute), new Action(this.ChaseLostTargetExit))
			},
			{
				JAWStateMachine.SMStates.ParamiteChasePause,
				new JAWState(new Action(this.ChasePauseEnter), new Action(this.ChasePauseExecute), new Action(this.ChasePauseExit))
			},
			{
				JAWStateMachine.SMStates.ParamiteDropDown,
				new JAWState(new Action(this.DropDownEnter), new Action(this.DropDownExecute), new Action(this.DropDownExit))
			},
			{
				JAWStateMachine.SMStates.ParamiteDropDownLandLeft,
				new JAWState(new Action(this.DropDownLandLeftEnter), new Action(this.DropDownLandLeftExecute), new Action(this.DropDownLandLeftExit))
			},
			{
				JAWStateMachine.SMStates.ParamiteDropDownLandRight,
				new JAWState(new Action(this.DropDownLandRightEnter), new Action(this.DropDownLandRightExecute), new Action(this.DropDownLandRightExit))
			},
			{
				JAWStateMachine.SMStates.ParamiteEatMoveToTarget,
				new JAWState(new Action(this.EatMoveToTargetEnter), new Action(this.EatMoveToTargetExecute), new Action(this.EatMoveToTargetExit))
			},
			{
				JAWStateMachine.SMStates.ParamiteStungScratch,
				new JAWState(new Action(this.StungScratchEnter), new Action(this.StungScratchExecute), new Action(this.StungScratchExit))
			},
			{
				JAWStateMachine.SMStates.ParamiteStungScratchStop,
				new JAWState(new Action(this.StungScratchStopEnter), new Action(this.StungScratchStopExecute), new Action(this.StungScratchStopExit))
			},
			{
				JAWStateMachine.SMStates.ParamiteDeathBees,
				new JAWState(new Action(this.DeathBeesEnter), new Action(this.DeathBeesExecute), new Action(this.DeathBeesExit))
			},
			{
				JAWStateMachine.SMStates.ParamiteDeathImpender,
				new JAWState(new Action(this.DeathImpenderEnter), new Action(this.DeathImpenderExecute), new Action(this.DeathImpenderExit))
			},
			{
				JAWStateMachine.SMStates.ParamiteDeathGrinder,
				new JAWState(new Action(this.DeathGrinderEnter), new Action(this.DeathGrinderExecute), new Action(this.DeathGrinderExit))
			},
			{
				JAWStateMachine.SMStates.ParamiteSearchRunToLastAbePosition,
				new JAWState(new Action(this.SearchRunToLastAbePositionEnter), new Action(this.SearchRunToLastAbePositionExecute), new Action(this.SearchRunToLastAbePositionExit))
			},
			{
				JAWStateMachine.SMStates.ParamiteSearchIdle,
				new JAWState(new Action(this.SearchIdleEnter), new Action(this.SearchIdleExecute), new Action(this.SearchIdleExit))
			},
			{
				JAWStateMachine.SMStates.ParamiteSearchWalk,
				new JAWState(new Action(this.SearchWalkEnter), new Action(this.SearchWalkExecute), new Action(this.SearchWalkExit))
			},
			{
				JAWStateMachine.SMStates.ParamiteHiveWalk,
				new JAWState(new Action(this.HiveWalkEnter), new Action(this.HiveWalkExecute), new Action(this.HiveWalkExit))
			},
			{
				JAWStateMachine.SMStates.ParamiteBrainlessTurn,
				new JAWState(new Action(this.BrainlessTurnEnter), new Action(this.BrainlessTurnExecute), new Action(this.BrainlessTurnExit))
			},
			{
				JAWStateMachine.SMStates.ParamiteBrainlessPump,
				new JAWState(new Action(this.BrainlessPumpEnter), new Action(this.BrainlessPumpExecute), new Action(this.BrainlessPumpExit))
			},
			{
				JAWStateMachine.SMStates.ParamiteBrainlessUnpump,
				new JAWState(new Action(this.BrainlessUnpumpEnter), new Action(this.BrainlessUnpumpExecute), new Action(this.BrainlessUnpumpExit))
			},
			{
				JAWStateMachine.SMStates.ParamiteBrainlessPounce,
				new JAWState(new Action(this.BrainlessPounceEnter), new Action(this.BrainlessPounceExecute), new Action(this.BrainlessPounceExit))
			},
			{
				JAWStateMachine.SMStates.ParamiteBrainlessJump,
				new JAWState(new Action(this.BrainlessJumpEnter), new Action(this.BrainlessJumpExecute), new Action(this.BrainlessJumpExit))
			},
			{
				JAWStateMachine.SMStates.ParamiteBrainlessEat,
				new JAWState(new Action(this.BrainlessEatEnter), new Action(this.BrainlessEatExecute), new Action(this.BrainlessEatExit))
			},
			{
				JAWStateMachine.SMStates.ParamiteBrainlessEatStop,
				new JAWState(new Action(this.BrainlessEatStopEnter), new Action(this.BrainlessEatStopExecute), new Action(this.BrainlessEatStopExit))
			},
			{
				JAWStateMachine.SMStates.ParamiteBrainlessHissAny,
				new JAWState(new Action(this.BrainlessHissAnyEnter), new Action(this.BrainlessHissAnyExecute), new Action(this.BrainlessHissAnyExit))
			},
			{
				JAWStateMachine.SMStates.ParamiteBrainlessStep,
				new JAWState(new Action(this.BrainlessStepEnter), new Action(this.BrainlessStepExecute), new Action(this.BrainlessStepExit))
			}
		};
		// A paramite that does not drop is grounded and starts waiting for Abe. A dropping one
		// spawns its web at its own position, hands the web its anchor, and starts in DropDown
		// with the last Init flag false and no Ground call.
		if (!this.m_bDropsDown)
		{
			base.Init(pdictJAWStates, JAWStateMachine.SMStates.ParamiteFollowWaitForAbe, Character.Types.Paramite, 0.05f, true);
			base.Ground();
		}
		else
		{
			GameObject cWebObject = (GameObject)UnityEngine.Object.Instantiate(this.m_cWebPrefab, base.transform.position, Quaternion.identity);
			this.m_cWeb = cWebObject.GetComponent<ParamiteWeb>();
			this.m_cWeb.m_cAnchor = this.m_cWebAnchor;
			base.Init(pdictJAWStates, JAWStateMachine.SMStates.ParamiteDropDown, Character.Types.Paramite, 0.05f, false);
		}
		base.Start();
	}

	/// <summary>
	/// Rebuilds the group, refreshes Abe's last shared position and posts a music cue on brain
	/// change, all before base.Update.
	/// </summary>
	public override void Update()
	{
		if (this.m_bRecalculateGroup)
		{
			this.m_lstParamitesInMyGroup.Clear();
			this.GetCharactersInGroup(ref this.m_lstParamitesInMyGroup);
			// Pushes the new list to every other member, which copies it and skips its own rebuild
			// next frame. The list contains Paramite objects only, so the cast holds.
			for (int i = 0; i < this.m_lstParamitesInMyGroup.Count; i++)
			{
				Paramite paramite = this.m_lstParamitesInMyGroup[i] as Paramite;
				if (paramite != this)
				{
					paramite.AddedToGroup(ref this.m_lstParamitesInMyGroup);
				}
			}
		}
		else
		{
			// This frame's rebuild was skipped because another member already shared its list; the
			// next Update rebuilds again.
			this.m_bRecalculateGroup = true;
		}
		// While dropping, the paramite's own spline is stored with Abe's position.
		// SetAbeLastPositionAfterDrop and GoToSearch later read this pair.
		if (App.abe.SmartSplineController.BezierSplineGO == this.SmartSplineController.BezierSplineGO || this.m_eBrain == Paramite.ParamiteBrain.Drop)
		{
			this.m_sAbePositionInfo.cBezierSplineGO = this.SmartSplineController.BezierSplineGO;
			this.m_sAbePositionInfo.sPosition = App.abe.SmartSplineController.m_position;
		}
		// Hive matches no case, so no music event is posted for it, but m_eLastBrain is still
		// updated.
		if (this.m_eLastBrain != this.m_eBrain)
		{
			if (App.musicsystem != null)
			{
				switch (this.m_eBrain)
				{
				case Paramite.ParamiteBrain.Death:
				case Paramite.ParamiteBrain.Stung:
				case Paramite.ParamiteBrain.Follow:
				case Paramite.ParamiteBrain.Flee:
				case Paramite.ParamiteBrain.Drop:
				case Paramite.ParamiteBrain.Search:
				case Paramite.ParamiteBrain.Eat:
					App.musicsystem.PostMusicEvent(MusicSystem.eMusicEvent.CreatureIdle, base.transform);
					break;
				case Paramite.ParamiteBrain.Cornered:
					App.musicsystem.PostMusicEvent(MusicSystem.eMusicEvent.CreatureAttack, base.transform);
					break;
				case Paramite.ParamiteBrain.Chase:
					App.musicsystem.PostMusicEvent(MusicSystem.eMusicEvent.CreatureAttackHit, base.transform);
					break;
				}
			}
			this.m_eLastBrain = this.m_eBrain;
		}
		base.Update();
	}

	/// <summary>
	/// Continues the decision chain stored in m_eExitState. Brainless states call it when their
	/// clip ends and no state is queued.
	/// </summary>
	private void ProcessExitState()
	{
		switch (this.m_eExitState)
		{
		case Paramite.ExitState.GoToFollow:
			this.GoToFollow();
			break;
		case Paramite.ExitState.GoToFollowFlee:
			this.GoToFollowFlee();
			break;
		case Paramite.ExitState.GoToCornered:
			this.GoToCornered();
			break;
		case Paramite.ExitState.GoToChase:
			this.GoToChase();
			break;
		case Paramite.ExitState.GoToChaseInitial:
			this.GoToChaseInitial();
			break;
		case Paramite.ExitState.GoToChasePause:
			this.GoToChasePause();
			break;
		case Paramite.ExitState.GoToEat:
			this.GoToEat();
			break;
		case Paramite.ExitState.GoToSearch:
			this.GoToSearch();
			break;
		case Paramite.ExitState.GoToStartPosition:
			this.GoToStartPosition();
			break;
		case Paramite.ExitState.GoToHive:
			this.GoToHive();
			break;
		}
	}

	/// <summary>
	/// Spawns the ragdoll at most once: it needs death or a false m_bMustBeDeadToRagdoll and no
	/// existing instance, then deactivates the paramite if a ragdoll was created.
	/// </summary>
	protected override void SpawnRagdoll()
	{
		if (this.Dead || !this.m_bMustBeDeadToRagdoll)
		{
			if (this.m_instantiatedRagdoll == null)
			{
				base.SpawnRagdoll();
				if (this.m_instantiatedRagdoll != null)
				{
					this.Active = false;
				}
			}
		}
	}

	/// <summary>
	/// Sets every named parameter false so a trigger left from an earlier state does not start a
	/// stale transition.
	/// </summary>
	private void ClearAnimatorFlags()
	{
		for (int i = 0; i < this.m_astrAnimatorFlags.Length; i++)
		{
			this.m_cAnimator.SetBool(this.m_astrAnimatorFlags[i], false);
		}
	}

	/// <summary>
	/// None only clears the flags; DeathGrinderEnter uses that to leave the animator with no
	/// pending trigger.
	/// </summary>
	private void SetAnimatorFlag(Paramite.AnimatorFlag eAnimatorFlag)
	{
		this.ClearAnimatorFlags();
		if (eAnimatorFlag != Paramite.AnimatorFlag.None)
		{
			this.m_cAnimator.SetTrigger(eAnimatorFlag.ToString());
		}
	}

	/// <summary>
	/// Lowers the animator speed by m_fMovementBlend per second, clamped at walk (0). Example:
	/// speed 2, blend 4, deltaTime 0.02 gives 1.92.
	/// </summary>
	private void BlendToWalk()
	{
		float fSpeed = this.fSpeedAnimator;
		fSpeed -= this.m_fMovementBlend * Time.deltaTime;
		if (fSpeed < 0f)
		{
			fSpeed = 0f;
		}
		this.fSpeedAnimator = fSpeed;
	}

	private void SetMovementSpeedPreset(Paramite.MovementSpeedPreset eMovementSpeedPreset)
	{
		switch (eMovementSpeedPreset)
		{
		case Paramite.MovementSpeedPreset.Walk:
			this.fSpeedAnimator = 0f;
			return;
		case Paramite.MovementSpeedPreset.Run:
			this.fSpeedAnimator = 1f;
			return;
		case Paramite.MovementSpeedPreset.FastRun:
			this.fSpeedAnimator = 2f;
			return;
		default:
			return;
		}
	}

	private bool IsCornered()
	{
		Abe abe = App.getInstance().m_Abe;
		return abe.CheckIfParamiteCornered(this, this.m_fCorneredIdleRange);
	}

	/// <summary>
	/// Trips Abe when the two controller bounds overlap, unless he is dead or already in
	/// SlingShotHit.
	/// </summary>
	private void CheckTripAbe()
	{
		if (!App.abe.Dead && base.CharacterController.bounds.Intersects(App.abe.CharacterController.bounds) && App.abe.State != Character.States.SlingShotHit)
		{
			App.abe.GoToTrip();
		}
	}

	/// <summary>
	/// Casts down from the landing point, one controller height long. Floor there: jump with the
	/// desired length. No floor: tries one radius further, and if floor is found there it jumps
	/// desired + radius (4 + 0.5 = 4.5 with a radius of 0.5). No floor at either point returns
	/// false and leaves actual = desired.
	/// </summary>
	private bool WillMakeJump()
	{
		Vector3 vecJumpPosition = this.GetJumpPosition(this.m_fDesiredJumpDisplacement, 0f);
		if (!Physics.Raycast(vecJumpPosition, -Vector3.up, this.m_cCharacterController.height, PhysicsMasks.FloorLayerMask))
		{
			Vector3 vecJumpPositionPlusRadius = this.GetJumpPosition(this.m_fDesiredJumpDisplacement, this.m_cCharacterController.radius);
			if (!Physics.Raycast(vecJumpPositionPlusRadius, -Vector3.up, this.m_cCharacterController.height, PhysicsMasks.FloorLayerMask))
			{
				this.m_fActualJumpDisplacement = this.m_fDesiredJumpDisplacement;
				return false;
			}
			this.m_fActualJumpDisplacement = this.m_fDesiredJumpDisplacement + this.m_cCharacterController.radius;
		}
		else
		{
			this.m_fActualJumpDisplacement = this.m_fDesiredJumpDisplacement;
		}
		return true;
	}

	/// <summary>
	/// Range check along the spline from Abe. When Quick is true and Abe is moving quickly toward
	/// the paramite, every bound grows by 1.25: flee 7 becomes 8.75, and FollowFleeOut (7 + 8) / 2
	/// = 7.5 becomes 9.375.
	/// </summary>
	private bool WithinRange(Paramite.FollowRange eFollowRange, bool Quick = true)
	{
		Abe abe = App.getInstance().m_Abe;
		// AbeMovingQuickly calls WithinRange with Quick false. Passing true there would call
		// AbeMovingQuickly again and recurse without end.
		float fRangeScale = (Quick && this.AbeMovingQuickly() && App.abe.IsFacing(base.transform)) ? 1.25f : 1f;
		switch (eFollowRange)
		{
		case Paramite.FollowRange.FollowFlee:
			return this.WithinRangeOnSpline(abe.SmartSplineController, 0f, this.m_fFollowFleeRange * fRangeScale);
		case Paramite.FollowRange.FollowFleeOut:
			return this.WithinRangeOnSpline(abe.SmartSplineController, 0f, (this.m_fFollowFleeRange + this.m_fFollowIdleRange) * 0.5f * fRangeScale);
		case Paramite.FollowRange.FollowIdle:
			return this.WithinRangeOnSpline(abe.SmartSplineController, 0f, this.m_fFollowIdleRange * fRangeScale);
		case Paramite.FollowRange.FollowBetweenFleeIdle:
			return this.WithinRangeOnSpline(abe.SmartSplineController, this.m_fFollowFleeRange * fRangeScale, this.m_fFollowIdleRange * fRangeScale);
		}
		return false;
	}

	/// <summary>
	/// Resizes around the current spline distance to Abe. Idle: idle = distance + half the idle
	/// zone, capped at initial idle + 2; with defaults, distance 9 gives 9.5 and distance 12 gives
	/// 12.5, capped to 10. Flee: flee = distance - 0.5, so distance 5 gives 4.5.
	/// </summary>
	private void ResizeFollowRanges(Paramite.ResizeType eResizeType)
	{
		Abe abe = App.getInstance().m_Abe;
		float fDistanceToAbe = Mathf.Abs(this.SmartSplineController.m_position.DistanceFromStart - abe.SmartSplineController.m_position.DistanceFromStart);
		switch (eResizeType)
		{
		case Paramite.ResizeType.Idle:
			this.m_fFollowIdleRange = fDistanceToAbe + this.m_fInitialIdleZoneSize * 0.5f;
			if (this.m_fFollowIdleRange > this.m_fInitialFollowIdleRange + 2f)
			{
				this.m_fFollowIdleRange = this.m_fInitialFollowIdleRange + 2f;
			}
			this.m_fFollowFleeRange = this.m_fInitialFollowFleeRange;
			break;
		case Paramite.ResizeType.Flee:
			this.m_fFollowFleeRange = fDistanceToAbe - this.m_fInitialIdleZoneSize * 0.5f;
			this.m_fFollowIdleRange = this.m_fInitialFollowIdleRange;
			break;
		}
	}

	/// <summary>
	/// Facing away with Abe inside the flee range enters FollowFlee; facing away with Abe outside
	/// it falls back to GoToFollow. Facing Abe sets the brain to Flee, snaps to the opposite spline
	/// rotation and recurses; the recursion ends because the rotation makes IsFacing false.
	/// </summary>
	private void GoToFollowFlee()
	{
		Abe abe = App.getInstance().m_Abe;
		if (!base.IsFacing(abe.transform))
		{
			if (this.WithinRange(Paramite.FollowRange.FollowFlee, true))
			{
				this.SetState(JAWStateMachine.SMStates.ParamiteFollowFlee, false, false);
			}
			else
			{
				this.GoToFollow();
			}
		}
		else
		{
			this.m_eBrain = Paramite.ParamiteBrain.Flee;
			base.transform.rotation = this.m_cSmartSplineController.RotationOpposite;
			this.m_cSmartSplineController.EvaluateDirection();
			this.GoToFollowFlee();
		}
	}

	/// <summary>
	/// True while Abe runs, skids, hops, leaps, rolls or hangs after a leap. AbeLandRun counts at
	/// any distance; AbeLandStart and AbeLand count only within the unscaled flee range.
	/// </summary>
	private bool AbeMovingQuickly()
	{
		Abe abe = App.getInstance().m_Abe;
		return abe.IsRunning || abe.m_eCurrentState == JAWStateMachine.SMStates.AbeSkidStart || abe.m_eCurrentState == JAWStateMachine.SMStates.AbeSkidStop || abe.m_eCurrentState == JAWStateMachine.SMStates.AbeSkidTurn || abe.m_eCurrentState == JAWStateMachine.SMStates.AbeHop || abe.m_eCurrentState == JAWStateMachine.SMStates.AbeLeap || abe.m_eCurrentState == JAWStateMachine.SMStates.AbeRoll || abe.m_eCurrentState == JAWStateMachine.SMStates.AbeRunRoll || abe.m_eCurrentState == JAWStateMachine.SMStates.AbeRollRun || abe.m_eCurrentState == JAWStateMachine.SMStates.AbeRollLeap || (abe.m_eCurrentState == JAWStateMachine.SMStates.AbeLandRun || (abe.m_eCurrentState == JAWStateMachine.SMStates.AbeLandStart && this.WithinRange(Paramite.FollowRange.FollowFlee, false)) || (abe.m_eCurrentState == JAWStateMachine.SMStates.AbeLand && this.WithinRange(Paramite.FollowRange.FollowFlee, false))) || abe.m_eCurrentState == JAWStateMachine.SMStates.AbeLeapHangUpper;
	}

	/// <summary>
	/// Like BlendToWalk but clamps at run speed (1), so a fast-running search slows to a run and no
	/// further.
	/// </summary>
	private void BlendFromFastRunToRun()
	{
		float fSpeed = this.fSpeedAnimator;
		fSpeed -= this.m_fMovementBlend * Time.deltaTime;
		if (fSpeed < 1f)
		{
			fSpeed = 1f;
		}
		this.fSpeedAnimator = fSpeed;
	}

	/// <summary>
	/// Returns to a fresh follow start: clears search, disturbance and follow latches and the
	/// target, and stops the three search timers.
	/// </summary>
	private void ResetParamite()
	{
		this.m_bSearchStarted = false;
		this.m_bDisturbedByParamite = false;
		this.m_bStartedFollowingAbe = false;
		this.m_sDisturbedEventData.cTarget = null;
		this.m_cSearchTimeoutTimer.Stop(true);
		this.m_cSearchSpeedReductionTimer.Stop(true);
		this.m_cRandomisationTimer.Stop(true);
	}

	/// <summary>
	/// Central follow decision, entered from many states. If a search is in progress it resets and
	/// waits. Otherwise it picks flee, idle, follow, turn, cornered or lost-target from facing,
	/// range bands and wall/edge probes.
	/// </summary>
	private void GoToFollow()
	{
		if (this.m_bSearchStarted)
		{
			this.ResetParamite();
			this.SetState(JAWStateMachine.SMStates.ParamiteFollowWaitForAbe, false, false);
		}
		else
		{
			Abe abe = App.getInstance().m_Abe;
			// Abe counts as followable on the same layer and spline, on or above the same floor,
			// with no edge between them, and either already latched or within m_fFollowStartRange
			// with no wall in between.
			if (this.OnSameLayer(abe.transform) && (this.TargetOnSameFloor(abe) || this.IsAboveOnSameFloor(abe.transform)) && !this.CheckForEdgeBetweenPlayerControllers(abe.SmartSplineController, 0.5f) && this.SmartSplineController.BezierSplineGO == abe.SmartSplineController.BezierSplineGO && (this.m_bStartedFollowingAbe || (Mathf.Abs(this.SmartSplineController.m_position.DistanceFromStart - abe.SmartSplineController.m_position.DistanceFromStart) <= this.m_fFollowStartRange && !this.CheckForWall(abe.transform, 1f))))
			{
				if (!this.m_bStartedFollowingAbe)
				{
					this.m_bStartedFollowingAbe = true;
					// On first contact, if Abe comes quickly from behind, the paramite flees at
					// once, or goes cornered if a wall or edge is directly ahead.
					if (!base.IsFacing(abe.transform) && this.AbeMovingQuickly())
					{
						if (this.CheckForWallOrEdge(1f, false))
						{
							this.GoToCornered();
						}
						else
						{
							this.SetState(JAWStateMachine.SMStates.ParamiteFollowFlee, false, false);
						}
						return;
					}
				}
				// A wall or edge ahead skips this block and falls to the lost-target handling
				// below, even when Abe is in reach.
				if (!this.CheckForWallOrEdge(1f, false))
				{
					if (base.IsFacing(abe.transform))
					{
						this.m_bCurrentlyFollowingAbe = true;
						// Facing Abe: inside flee range it flees, or goes cornered if the check
						// with true finds a wall or edge; between flee and idle it idles; beyond
						// idle it walks toward him.
						if (this.WithinRange(Paramite.FollowRange.FollowFlee, true))
						{
							if (this.CheckForWallOrEdge(1f, true))
							{
								this.GoToCornered();
							}
							else
							{
								this.GoToFollowFlee();
							}
						}
						else if (this.WithinRange(Paramite.FollowRange.FollowIdle, true))
						{
							this.SetState(JAWStateMachine.SMStates.ParamiteFollowIdle, false, false);
						}
						else
						{
							this.SetState(JAWStateMachine.SMStates.ParamiteFollowFollow, false, false);
						}
						return;
					}
					// Facing away: inside flee range keeps fleeing; otherwise it turns to face Abe
					// and re-runs GoToFollow when clear, or goes cornered when blocked.
					if (this.WithinRange(Paramite.FollowRange.FollowFlee, true))
					{
						this.GoToFollowFlee();
					}
					else if (!this.CheckForWall(1f, 1f, true) && !this.CheckForEdge(1f, true))
					{
						this.SetState(JAWStateMachine.SMStates.ParamiteBrainlessTurn, true, false);
						this.m_eExitState = Paramite.ExitState.GoToFollow;
					}
					else
					{
						this.GoToCornered();
					}
					return;
				}
			}
			// Abe is out of reach or the way ahead is blocked. Facing Abe, it probes 4 units ahead
			// and then behind for an edge. Facing away, it turns and decides again.
			if (base.IsFacing(abe.transform))
			{
				this.m_bCurrentlyFollowingAbe = false;
				float fEdgeDistance;
				// The probe is signed by facing: +4 facing right, -4 facing left.
				float fProbeDisplacement = 4f;
				if (!this.FacingRight)
				{
					fProbeDisplacement *= -1f;
				}
				// An edge ahead makes it turn and then run clear; an edge behind makes it run
				// clear directly; no edge leaves it idling in FollowLostTarget.
				if (this.CheckForEdgeBetweenPlayerControllerAndDisplacement(fProbeDisplacement, 0.5f, out fEdgeDistance))
				{
					this.SetState(JAWStateMachine.SMStates.ParamiteBrainlessTurn, true, false);
					this.EnqueueState(JAWStateMachine.SMStates.ParamiteFollowLostTargetClearEdge);
				}
				else if (this.CheckForEdgeBetweenPlayerControllerAndDisplacement(-fProbeDisplacement, 0.5f, out fEdgeDistance))
				{
					this.SetState(JAWStateMachine.SMStates.ParamiteFollowLostTargetClearEdge, false, false);
				}
				else
				{
					this.SetState(JAWStateMachine.SMStates.ParamiteFollowLostTarget, false, false);
				}
			}
			else
			{
				this.SetState(JAWStateMachine.SMStates.ParamiteBrainlessTurn, true, false);
				this.m_eExitState = Paramite.ExitState.GoToFollow;
			}
		}
	}

	/// <summary>
	/// Returns true after changing state so the calling Execute can skip its own handling.
	/// </summary>
	private bool CheckForCornered()
	{
		if (this.IsCornered())
		{
			this.GoToCornered();
			return true;
		}
		return false;
	}

	private bool IsInCorner()
	{
		return this.CheckForWallOrEdge(1f, false) || this.CheckForWallOrEdge(1f, true);
	}

	/// <summary>
	/// Sets the Cornered brain first, which also lets the following Turn or Step kill on contact.
	/// In a corner: facing Abe it pounces if he is within attack range and not on transport, or
	/// else pumps and then idles. Out of a corner it turns away from Abe, or steps forward at run
	/// speed, and repeats until a corner is reached.
	/// </summary>
	private void GoToCornered()
	{
		Abe abe = App.getInstance().m_Abe;
		this.m_eBrain = Paramite.ParamiteBrain.Cornered;
		if (this.IsInCorner())
		{
			if (base.IsFacing(abe.transform))
			{
				if (!App.abe.m_bUsingTransport && this.WithinRangeOnSpline(App.getInstance().m_Abe.SmartSplineController, 0f, this.m_fCorneredAttackRange))
				{
					this.KnockAbeOverWhenCornered();
				}
				else
				{
					this.SetState(JAWStateMachine.SMStates.ParamiteBrainlessPump, false, false);
					this.EnqueueState(JAWStateMachine.SMStates.ParamiteCorneredIdle);
				}
			}
			else
			{
				this.SetState(JAWStateMachine.SMStates.ParamiteBrainlessTurn, true, false);
				this.m_eExitState = Paramite.ExitState.GoToCornered;
			}
		}
		else if (base.IsFacing(abe.transform))
		{
			this.SetState(JAWStateMachine.SMStates.ParamiteBrainlessTurn, true, false);
			this.m_eExitState = Paramite.ExitState.GoToCornered;
		}
		else
		{
			this.SetMovementSpeedPreset(Paramite.MovementSpeedPreset.Run);
			this.SetState(JAWStateMachine.SMStates.ParamiteBrainlessStep, true, false);
			this.m_eExitState = Paramite.ExitState.GoToCornered;
		}
	}

	private void KnockAbeOverWhenCornered()
	{
		this.SetState(JAWStateMachine.SMStates.ParamiteBrainlessPounce, false, false);
	}

	private void SearchEnded()
	{
		this.m_bSearchStarted = false;
		this.m_bCantReachLastAbePosition = false;
	}

	/// <summary>
	/// Starts a chase: clears the alert and search flags and targets Abe. It turns to face him
	/// first; then it hisses (per difficulty) and pauses through m_eExitState, or pauses directly.
	/// </summary>
	private void GoToChaseInitial()
	{
		this.m_bAlertedByParamite = false;
		this.SearchEnded();
		this.m_sDisturbedEventData.cTarget = App.abe.transform;
		if (base.IsFacing(App.abe.transform))
		{
			if (this.m_cChaseHiss.GetDifficultyValue())
			{
				this.SetState(JAWStateMachine.SMStates.ParamiteBrainlessHissAny, false, false);
				this.m_eExitState = Paramite.ExitState.GoToChasePause;
			}
			else
			{
				this.GoToChasePause();
			}
		}
		else
		{
			this.SetState(JAWStateMachine.SMStates.ParamiteBrainlessTurn, true, false);
			this.m_eExitState = Paramite.ExitState.GoToChaseInitial;
		}
	}

	private void GoToChasePause()
	{
		this.SetState(JAWStateMachine.SMStates.ParamiteChasePause, false, false);
	}

	/// <summary>
	/// Landing on a spline Abe is not on records the paramite's own spot as Abe's last position, so
	/// a search starts from where it landed.
	/// </summary>
	private void SetAbeLastPositionAfterDrop()
	{
		if (this.SmartSplineController.BezierSplineGO != App.abe.SmartSplineController.BezierSplineGO)
		{
			this.m_fLastAbePosition = this.SmartSplineController.m_position.DistanceFromStart;
			this.m_cLastAbeBezierSpline = this.SmartSplineController.BezierSplineGO;
		}
	}

	/// <summary>
	/// Abe dead: eats him (GoToEat changes state only if the target is already set). Abe reachable
	/// and not hanging: facing him it pounces within attack range, which restarts the state
	/// machine, or runs at him; if he is on transport nothing changes. Not facing: turn and retry.
	/// Unreachable: search.
	/// </summary>
	private void GoToChase()
	{
		this.SearchEnded();
		Abe abe = App.getInstance().m_Abe;
		if (abe.Dead)
		{
			this.GoToEat();
		}
		else if (this.OnSameLayer(abe.transform) && this.TargetOnSameFloor(abe) && this.SmartSplineController.BezierSplineGO == abe.SmartSplineController.BezierSplineGO && !this.CheckForEdgeBetweenPlayerControllers(abe.SmartSplineController, 0.5f) && !this.CheckForWall(abe.transform, 1f) && abe.State != Character.States.Hang)
		{
			if (base.IsFacing(abe.transform))
			{
				if (!abe.m_bUsingTransport)
				{
					if (this.WithinRangeOnSpline(abe.SmartSplineController, 0f, this.m_fCorneredAttackRange))
					{
						base.ReInitStateMachine(JAWStateMachine.SMStates.ParamiteBrainlessPounce);
					}
					else
					{
						this.SetState(JAWStateMachine.SMStates.ParamiteChaseRun, false, false);
					}
				}
			}
			else
			{
				this.SetState(JAWStateMachine.SMStates.ParamiteBrainlessTurn, true, false);
				this.m_eExitState = Paramite.ExitState.GoToChase;
			}
		}
		else
		{
			// Counts group members currently in the Chase brain, this paramite included, and
			// passes the count to the app before searching.
			int nChasingParamites = 0;
			for (int i = 0; i < this.m_lstParamitesInMyGroup.Count; i++)
			{
				if (this.m_lstParamitesInMyGroup[i].GetComponent<Paramite>().m_eBrain == Paramite.ParamiteBrain.Chase)
				{
					nChasingParamites++;
				}
			}
			App.getInstance().CheckSpeedOfTheMudomoTrophy(nChasingParamites);
			this.GoToSearch();
		}
	}

	/// <summary>
	/// The group list includes this paramite, so it flags itself too.
	/// </summary>
	public void AlertGroupToAbe()
	{
		for (int i = 0; i < this.m_lstParamitesInMyGroup.Count; i++)
		{
			this.m_lstParamitesInMyGroup[i].GetComponent<Paramite>().AlertedByParamite();
		}
	}

	private void AlertedByParamite()
	{
		this.m_bAlertedByParamite = true;
	}

	/// <summary>
	/// True on the marker's spline when the paramite is at or past the marker in its facing
	/// direction: facing right with the marker at 20, position 21 is true and 19 is false. Needs a
	/// non-null marker.
	/// </summary>
	public bool AtHivePosition()
	{
		if (this.m_cSmartSplineController.BezierSplineGO == this.m_cParamiteHiveMarker.m_cBezierSplineGOController.BezierSplineGO)
		{
			if (this.FacingRight)
			{
				if (this.SmartSplineController.m_position.DistanceFromStart >= this.m_cParamiteHiveMarker.m_cBezierSplineGOController.m_position.DistanceFromStart)
				{
					return true;
				}
			}
			else if (this.SmartSplineController.m_position.DistanceFromStart <= this.m_cParamiteHiveMarker.m_cBezierSplineGOController.m_position.DistanceFromStart)
			{
				return true;
			}
		}
		return false;
	}

	public bool FacingHivePosition()
	{
		return base.IsFacing(this.m_cParamiteHiveMarker.transform);
	}

	/// <summary>
	/// Clears the last Abe position so the next search records a fresh one. With no hive marker it
	/// idles in ChaseLostTarget. At the hive it turns to face the marker and patrols; away from it,
	/// it walks back, turning first if needed.
	/// </summary>
	private void GoToStartPosition()
	{
		this.m_fLastAbePosition = -1f;
		if (this.m_cParamiteHiveMarker == null)
		{
			this.SetState(JAWStateMachine.SMStates.ParamiteChaseLostTarget, false, false);
		}
		else if (this.AtHivePosition() || this.m_bReachedHivePosition)
		{
			if (this.FacingHivePosition())
			{
				this.GoToHive();
			}
			else
			{
				this.SetState(JAWStateMachine.SMStates.ParamiteBrainlessTurn, true, false);
				this.m_eExitState = Paramite.ExitState.GoToStartPosition;
			}
		}
		else if (this.FacingHivePosition())
		{
			this.SetState(JAWStateMachine.SMStates.ParamiteFollowReturnToStartPosition, false, false);
		}
		else
		{
			this.SetState(JAWStateMachine.SMStates.ParamiteBrainlessTurn, true, false);
			this.m_eExitState = Paramite.ExitState.GoToStartPosition;
		}
	}

	/// <summary>
	/// Probes a wall and an edge 1 unit ahead. When the walk range from the marker is used up, an
	/// obstacle is ahead, the hive was just reached or a turn just finished, it walks if facing the
	/// marker with a clear path, or otherwise turns and sets m_bHiveHasTurned. If none apply, the
	/// state is left unchanged.
	/// </summary>
	private void GoToHive()
	{
		float fEdgeDistance;
		bool bWallAhead = this.CheckForWall(1f, 1f, false);
		float fProbeDisplacement = 1f;
		if (!this.FacingRight)
		{
			fProbeDisplacement *= -1f;
		}
		bool bEdgeAhead = this.CheckForEdgeBetweenPlayerControllerAndDisplacement(fProbeDisplacement, 0.5f, out fEdgeDistance);
		if (Mathf.Abs(this.SmartSplineController.m_position.DistanceFromStart - this.m_cParamiteHiveMarker.m_cBezierSplineGOController.m_position.DistanceFromStart) >= this.m_fCurrentHiveWalkRange || bWallAhead || bEdgeAhead || this.m_bReachedHivePosition || this.m_bHiveHasTurned)
		{
			if (this.m_bReachedHivePosition)
			{
				this.m_bReachedHivePosition = false;
			}
			if (this.FacingHivePosition() && !bWallAhead && !bEdgeAhead)
			{
				this.SetState(JAWStateMachine.SMStates.ParamiteHiveWalk, false, false);
				this.m_bHiveHasTurned = false;
			}
			else
			{
				this.SetState(JAWStateMachine.SMStates.ParamiteBrainlessTurn, true, false);
				this.m_eExitState = Paramite.ExitState.GoToHive;
				this.m_bHiveHasTurned = true;
			}
		}
	}

	/// <summary>
	/// Records Abe's last shared position if unset. A wall or edge ahead makes it turn and retry.
	/// Before the search starts, a last position more than m_fSearchWalkRangeMax away and reachable
	/// sends it running there first; otherwise the search timers start and it patrols.
	/// </summary>
	private void GoToSearch()
	{
		if (this.m_fLastAbePosition < 0f)
		{
			this.m_fLastAbePosition = this.m_sAbePositionInfo.sPosition.DistanceFromStart;
			this.m_cLastAbeBezierSpline = this.m_sAbePositionInfo.cBezierSplineGO;
		}
		if (this.CheckForWallOrEdge(1f, false))
		{
			this.SetState(JAWStateMachine.SMStates.ParamiteBrainlessTurn, true, false);
			this.m_eExitState = Paramite.ExitState.GoToSearch;
		}
		else
		{
			if (!this.m_bSearchStarted)
			{
				if (!this.m_bCantReachLastAbePosition && Mathf.Abs(this.SmartSplineController.m_position.DistanceFromStart - this.m_sAbePositionInfo.sPosition.DistanceFromStart) > this.m_fSearchWalkRangeMax)
				{
					this.SetState(JAWStateMachine.SMStates.ParamiteSearchRunToLastAbePosition, false, false);
					return;
				}
				this.SearchStarted();
			}
			this.SetState(JAWStateMachine.SMStates.ParamiteSearchWalk, false, false);
		}
	}

	/// <summary>
	/// Timeout is random between min and max, and the speed reduction fires at a random 25 to 75
	/// percent of it: timeout 4 s with fraction 0.5 slows the paramite after 2 s.
	/// </summary>
	private void SearchStarted()
	{
		this.m_bSearchStarted = true;
		float fSearchTimeout = UnityEngine.Random.Range(this.m_fSearchTimeoutMin, this.m_fSearchTimeoutMax);
		this.m_cSearchTimeoutTimer.Start(fSearchTimeout);
		float fSpeedReductionFraction = UnityEngine.Random.Range(0.25f, 0.75f);
		this.m_cSearchSpeedReductionTimer.Start(fSearchTimeout * fSpeedReductionFraction);
	}

	private void SetDisturbedEventToAbe()
	{
		this.m_sDisturbedEventData.cTarget = App.getInstance().m_Abe.transform;
	}

	/// <summary>
	/// Scans every paramite object for the first other paramite that is alive, following Abe, not
	/// eating, not dropping, on this spline and with no wall between. Both are then marked
	/// disturbed and targeted at Abe, so the other one chases on its next check without scanning.
	/// </summary>
	private bool DisturbedByParamite()
	{
		List<Transform> lstParamiteTransforms = ScriptedObject.FindScriptedObjectsOfType(typeof(Paramite));
		for (int i = 0; i < lstParamiteTransforms.Count; i++)
		{
			Transform cParamiteTransform = lstParamiteTransforms[i];
			if (cParamiteTransform != base.transform)
			{
				Paramite cParamite = cParamiteTransform.GetComponent<Paramite>();
				if (cParamite != null && !cParamite.Dead && cParamite.m_bCurrentlyFollowingAbe && !cParamite.m_bIsEating && cParamite.m_eBrain != Paramite.ParamiteBrain.Drop && cParamite.SmartSplineController.BezierSplineGO == this.SmartSplineController.BezierSplineGO && !this.CheckForWall(cParamiteTransform, 1f))
				{
					this.m_bDisturbedByParamite = true;
					this.m_sDisturbedEventData.cTarget = App.abe.transform;
					cParamite.m_bDisturbedByParamite = true;
					cParamite.m_sDisturbedEventData.cTarget = App.abe.transform;
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Claims the first meat that still has room for diners, lies on this spline and on the ground,
	/// moves at 0.1 or less, and is within m_fGoToMeatRange with no wall or edge between. It
	/// targets that meat and registers this paramite as a diner before returning true.
	/// </summary>
	private bool DisturbedByMeat()
	{
		for (int i = 0; i < Meat.m_lstMeat.Count; i++)
		{
			Meat meat = Meat.m_lstMeat[i];
			if (meat.m_lstDiners.Count < this.m_nDinersPerMeat && meat.SmartSplineController != null && meat.SmartSplineController.BezierSplineGO == this.SmartSplineController.BezierSplineGO && meat.OnGround && meat.rigidbody.velocity.magnitude <= 0.1f && !this.CheckForWall(meat.transform, 1f) && !this.CheckForEdgeBetweenPlayerControllers(meat.SmartSplineController, 0.5f) && Mathf.Abs(this.SmartSplineController.m_position.DistanceFromStart - meat.SmartSplineController.m_position.DistanceFromStart) <= this.m_fGoToMeatRange)
			{
				this.m_sDisturbedEventData.cTarget = meat.transform;
				meat.AddDiner(base.transform);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Changes state only when the target is set, on the same layer, floor and spline; otherwise
	/// the current state stays. Facing the target: within m_fEatRange and able to stop it eats,
	/// else it runs to it. Not facing: sets the Eat brain and turns, then retries.
	/// </summary>
	private void GoToEat()
	{
		if (this.m_sDisturbedEventData.cTarget != null && this.OnSameLayer(this.m_sDisturbedEventData.cTarget) && this.OnSameFloor(this.m_sDisturbedEventData.cTarget))
		{
			SmartSplineController cTargetSplineController = this.m_sDisturbedEventData.cTarget.GetComponent<SmartSplineController>();
			if (cTargetSplineController.BezierSplineGO == this.SmartSplineController.BezierSplineGO)
			{
				if (base.IsFacing(this.m_sDisturbedEventData.cTarget))
				{
					if (this.WithinRangeOnSpline(cTargetSplineController, 0f, this.m_fEatRange) && base.SafeToStopMoving(0f))
					{
						this.SetState(JAWStateMachine.SMStates.ParamiteBrainlessEat, false, false);
					}
					else
					{
						this.SetState(JAWStateMachine.SMStates.ParamiteEatMoveToTarget, false, false);
					}
				}
				else
				{
					this.m_eBrain = Paramite.ParamiteBrain.Eat;
					this.SetState(JAWStateMachine.SMStates.ParamiteBrainlessTurn, true, false);
					this.m_eExitState = Paramite.ExitState.GoToEat;
				}
			}
		}
	}

	/// <summary>
	/// Damage to Abe is 100 when m_bAbeCannotSurviveAttack is set. In the Cornered or Follow brain,
	/// or when Abe would survive the hit, it is the difficulty damage; any other case is 100.
	/// </summary>
	public void Kill(Transform cKillTarget)
	{
		if (cKillTarget.GetComponent<Abe>() != null)
		{
			if (this.m_bAbeCannotSurviveAttack)
			{
				this.m_cContactDamageMessage.DamageAmount = 100;
			}
			else if (this.m_eBrain == Paramite.ParamiteBrain.Cornered || this.m_eBrain == Paramite.ParamiteBrain.Follow || App.abe.WillSurviveHit(base.transform))
			{
				this.m_cContactDamageMessage.DamageAmount = this.m_cDamagePerHit.GetDifficultyValue();
			}
			else
			{
				this.m_cContactDamageMessage.DamageAmount = 100;
			}
		}
		// The message object is reused, so a non-Abe target receives whatever DamageAmount the
		// last call left.
		Messenger.SendMessage(this.m_cContactDamageMessage, cKillTarget);
	}

	/// <summary>
	/// Acts only on an inactive, living paramite. It targets Abe and restarts the state machine in
	/// the same initial state Start chose.
	/// </summary>
	public override void Activate()
	{
		if (!this.IsActiveInGameplay() && !this.Dead)
		{
			base.Activate();
			this.SetDisturbedEventToAbe();
			if (this.m_bDropsDown)
			{
				base.ReInitStateMachine(JAWStateMachine.SMStates.ParamiteDropDown);
			}
			else
			{
				base.ReInitStateMachine(JAWStateMachine.SMStates.ParamiteFollowWaitForAbe);
			}
		}
	}

	/// <summary>
	/// Bees, Impender and grinder-type damage restart the state machine in a death state.
	/// DeathPlane only sets flags with no state change, FallingMeat ragdolls directly, and any
	/// other type does nothing here.
	/// </summary>
	private void Die(TakeDamageMessage cTakeDamageMessage)
	{
		switch (cTakeDamageMessage.Type)
		{
		case TakeDamageMessage.Types.Bees:
			base.ReInitStateMachine(JAWStateMachine.SMStates.ParamiteDeathBees);
			break;
		case TakeDamageMessage.Types.Impender:
			// The sender's object name decides whether the squashed body-fall sound is posted
			// before the impender death.
			if (cTakeDamageMessage.Sender.name.Contains("Rolling"))
			{
				AkSoundEngine.PostEvent("Play_paramite_bodyfall_squashed", base.gameObject);
			}
			base.ReInitStateMachine(JAWStateMachine.SMStates.ParamiteDeathImpender);
			break;
		case TakeDamageMessage.Types.DeathPlane:
			this.m_bDeactivateWhenOffScreen = true;
			this.m_bDiedFromDeathPlane = true;
			break;
		case TakeDamageMessage.Types.FallingMeat:
			this.ToRagdoll();
			break;
		case TakeDamageMessage.Types.Grinder:
		case TakeDamageMessage.Types.Explosion:
		case TakeDamageMessage.Types.UnderfloorMeatGrinder:
			base.ReInitStateMachine(JAWStateMachine.SMStates.ParamiteDeathGrinder);
			break;
		}
	}

	/// <summary>
	/// Zero damage and damage to a dead paramite are ignored. Health at or below 0 runs Die.
	/// Surviving bee damage starts scratching unless already stung; other surviving damage only
	/// lowers health.
	/// </summary>
	public void TakeDamageInterface(TakeDamageMessage cTakeDamageMessage)
	{
		if (!this.Dead)
		{
			if (cTakeDamageMessage.DamageAmount != 0)
			{
				this.m_nHealth -= cTakeDamageMessage.DamageAmount;
				if (this.m_nHealth <= 0)
				{
					this.Die(cTakeDamageMessage);
				}
				else
				{
					TakeDamageMessage.Types eDamageType = cTakeDamageMessage.Type;
					if (eDamageType == TakeDamageMessage.Types.Bees && this.m_eBrain != Paramite.ParamiteBrain.Stung)
					{
						this.m_cBeesAttacking = cTakeDamageMessage.Sender.GetComponent<Bees>();
						this.SetState(JAWStateMachine.SMStates.ParamiteStungScratch, false, false);
					}
				}
			}
		}
	}

	/// <summary>
	/// Builds a new state object on each call. Bees, group members and the web are stored as
	/// references through Savable helpers, the web only when it exists. The base fields are stored
	/// last.
	/// </summary>
	public override bool StoreState()
	{
		ObjectState = new Paramite.ParamiteObjectState();
		Paramite.ParamiteObjectState paramiteObjectState = ObjectState as Paramite.ParamiteObjectState;
		paramiteObjectState.m_savedBrain = this.m_eBrain;
		paramiteObjectState.m_savedExitState = this.m_eExitState;
		paramiteObjectState.m_savedBeesAttackingParamite = Savable.GetBeesReference(this.m_cBeesAttacking);
		paramiteObjectState.m_savedCorneredHissTimerState = Savable.SaveTimerState(this.m_cCorneredHissTimer);
		paramiteObjectState.m_savedIsEating = this.m_bIsEating;
		paramiteObjectState.m_savedStartedFollowingAbe = this.m_bStartedFollowingAbe;
		paramiteObjectState.m_savedCurrentlyFollowingAbe = this.m_bCurrentlyFollowingAbe;
		paramiteObjectState.m_savedDisturbedEventDataState = Savable.SaveParamiteDisturbedEventDataState(this.m_sDisturbedEventData);
		paramiteObjectState.m_savedDisturbedByParamite = this.m_bDisturbedByParamite;
		paramiteObjectState.m_savedAbePositionInfo = Savable.SaveCharacterPositionInfoState(this.m_sAbePositionInfo);
		paramiteObjectState.m_savedSearchRandomisationTimerState = Savable.SaveTimerState(this.m_cRandomisationTimer);
		paramiteObjectState.m_savedSearchStarted = this.m_bSearchStarted;
		paramiteObjectState.m_savedCantReachLastAbePosition = this.m_bCantReachLastAbePosition;
		paramiteObjectState.m_savedSearchTimeoutTimerState = Savable.SaveTimerState(this.m_cSearchTimeoutTimer);
		paramiteObjectState.m_savedSearchSpeedReductionTimer = Savable.SaveTimerState(this.m_cSearchSpeedReductionTimer);
		paramiteObjectState.m_savedSearchWalkRange = this.m_fSearchWalkRange;
		paramiteObjectState.m_savedLastAbePosition = this.m_fLastAbePosition;
		paramiteObjectState.m_savedSideOfAbeBeforePounce = this.m_eSideOfAbeBeforePounce;
		paramiteObjectState.m_savedDistancePounceStarted = this.m_fDistancePounceStarted;
		paramiteObjectState.m_cSavedChaseDelayTimerState = Savable.SaveTimerState(this.m_cChaseDelayTimer);
		paramiteObjectState.m_bSavedReachedHivePosition = this.m_bReachedHivePosition;
		paramiteObjectState.m_lstSavedParamitesInMyGroup = Savable.GetCharacterListReference(this.m_lstParamitesInMyGroup);
		paramiteObjectState.m_bSavedAlertedByParamite = this.m_bAlertedByParamite;
		paramiteObjectState.m_fSavedCurrentHiveWalkRange = this.m_fCurrentHiveWalkRange;
		paramiteObjectState.m_bSavedHiveHasTurned = this.m_bHiveHasTurned;
		paramiteObjectState.m_cSavedStopEatTimer = Savable.SaveTimerState(this.m_cStopEatTimer);
		paramiteObjectState.m_bSavedAbeCannotSurviveAttack = this.m_bAbeCannotSurviveAttack;
		paramiteObjectState.m_bSavedRagdollFromAttack = this.m_bRagdollFromAttack;
		// With no web the saved web state keeps its default, which RestoreState checks for null.
		if (this.m_cWeb != null)
		{
			paramiteObjectState.m_savedParamiteWebState = Savable.SaveParamiteWebState(this.m_cWeb);
		}
		base.StoreState();
		return true;
	}

	/// <summary>
	/// Needs ObjectState to be a ParamiteObjectState, since the cast result is read without a null
	/// check.
	/// </summary>
	public override void RestoreState(bool bForceRestore = false)
	{
		Paramite.ParamiteObjectState paramiteObjectState = ObjectState as Paramite.ParamiteObjectState;
		// Restores when forced, when the paramite does not reset on level load, or when it was
		// saved dead.
		if (bForceRestore || !this.WillResetOnLevelLoad() || paramiteObjectState.m_savedHealth <= 0)
		{
			// A full restore happens for any save type except entering a level, and on entering a
			// level only for a dead paramite. Otherwise a paramite saved active that started
			// inactive is just activated.
			if (App.getInstance().m_saveload.SaveGameType != SaveLoad.eSaveGameType.eEnterLevel || (App.getInstance().m_saveload.SaveGameType == SaveLoad.eSaveGameType.eEnterLevel && paramiteObjectState.m_savedHealth <= 0))
			{
				base.RestoreState(true);
				this.m_eBrain = paramiteObjectState.m_savedBrain;
				this.m_eExitState = paramiteObjectState.m_savedExitState;
				this.m_cBeesAttacking = Savable.GetBees(paramiteObjectState.m_savedBeesAttackingParamite);
				Savable.RestoreTimerState(paramiteObjectState.m_savedCorneredHissTimerState, ref this.m_cCorneredHissTimer);
				this.m_bIsEating = paramiteObjectState.m_savedIsEating;
				this.m_bStartedFollowingAbe = paramiteObjectState.m_savedStartedFollowingAbe;
				this.m_bCurrentlyFollowingAbe = paramiteObjectState.m_savedCurrentlyFollowingAbe;
				Savable.RestoreParamiteDisturbedEventDataState(paramiteObjectState.m_savedDisturbedEventDataState, ref this.m_sDisturbedEventData);
				this.m_bDisturbedByParamite = paramiteObjectState.m_savedDisturbedByParamite;
				Savable.RestoreCharacterPositionInfoState(paramiteObjectState.m_savedAbePositionInfo, ref this.m_sAbePositionInfo);
				Savable.RestoreTimerState(paramiteObjectState.m_savedSearchRandomisationTimerState, ref this.m_cRandomisationTimer);
				this.m_bSearchStarted = paramiteObjectState.m_savedSearchStarted;
				this.m_bCantReachLastAbePosition = paramiteObjectState.m_savedCantReachLastAbePosition;
				Savable.RestoreTimerState(paramiteObjectState.m_savedSearchTimeoutTimerState, ref this.m_cSearchTimeoutTimer);
				Savable.RestoreTimerState(paramiteObjectState.m_savedSearchSpeedReductionTimer, ref this.m_cSearchSpeedReductionTimer);
				this.m_fSearchWalkRange = paramiteObjectState.m_savedSearchWalkRange;
				this.m_fLastAbePosition = paramiteObjectState.m_savedLastAbePosition;
				this.m_eSideOfAbeBeforePounce = paramiteObjectState.m_savedSideOfAbeBeforePounce;
				this.m_fDistancePounceStarted = paramiteObjectState.m_savedDistancePounceStarted;
				this.m_bReachedHivePosition = paramiteObjectState.m_bSavedReachedHivePosition;
				this.m_fCurrentHiveWalkRange = paramiteObjectState.m_fSavedCurrentHiveWalkRange;
				this.m_bAlertedByParamite = paramiteObjectState.m_bSavedAlertedByParamite;
				this.m_bHiveHasTurned = paramiteObjectState.m_bSavedHiveHasTurned;
				Savable.RestoreTimerState(paramiteObjectState.m_cSavedStopEatTimer, ref this.m_cStopEatTimer);
				this.m_bAbeCannotSurviveAttack = paramiteObjectState.m_bSavedAbeCannotSurviveAttack;
				this.m_bRagdollFromAttack = paramiteObjectState.m_bSavedRagdollFromAttack;
				Savable.RestoreTimerState(paramiteObjectState.m_cSavedChaseDelayTimerState, ref this.m_cChaseDelayTimer);
				// Group references are rebuilt as character objects from the saved ids, and the
				// chase delay timer is restored here, later than in StoreState's order.
				this.m_lstParamitesInMyGroup = Savable.GetCharacterList(paramiteObjectState.m_lstSavedParamitesInMyGroup);
				if (paramiteObjectState.m_savedParamiteWebState != null)
				{
					Savable.RestoreParamiteWebState(paramiteObjectState.m_savedParamiteWebState, ref this.m_cWeb);
				}
			}
			else if (paramiteObjectState.active && !paramiteObjectState.m_bSavedInitialActive)
			{
				this.Activate();
			}
		}
	}

	public override bool UpdateState()
	{
		return this.StoreState();
	}

	/// <summary>
	/// Copies the entries into this paramite's own list rather than sharing the caller's list
	/// object, and suppresses this paramite's next rebuild.
	/// </summary>
	public void AddedToGroup(ref List<Character> lstGroup)
	{
		this.m_lstParamitesInMyGroup.Clear();
		for (int i = 0; i < lstGroup.Count; i++)
		{
			this.m_lstParamitesInMyGroup.Add(lstGroup[i]);
		}
		this.m_bRecalculateGroup = false;
	}

	/// <summary>
	/// Clears the mark on every paramite before gathering, so marks from an earlier rebuild do not
	/// exclude anyone.
	/// </summary>
	protected void GetCharactersInGroup(ref List<Character> lstCharacters)
	{
		for (int i = 0; i < Paramite.m_lstParamites.Count; i++)
		{
			Paramite.m_lstParamites[i].m_bInGroup = false;
		}
		this.GetParamiteInGroup(ref lstCharacters);
	}

	/// <summary>
	/// A paramite joins when it is active, alive, unmarked and on the same spline within
	/// m_fGroupRadius of the current span, and each join widens the span. The list is scanned once
	/// in order: with radius 3 and self at 10, a paramite at 15 tested first against 7 to 13 is
	/// skipped, a later one at 12 joins, but 15 is not tested again.
	/// </summary>
	protected void GetParamiteInGroup(ref List<Character> lstCharacters)
	{
		lstCharacters.Add(this);
		this.m_bInGroup = true;
		float fMyPosition = this.SmartSplineController.m_position.DistanceFromStart;
		float fSpanMax = fMyPosition;
		float fSpanMin = fMyPosition;
		BezierSplineGO bezierSplineGO = this.SmartSplineController.BezierSplineGO;
		for (int i = 0; i < Paramite.m_lstParamites.Count; i++)
		{
			Paramite paramite = Paramite.m_lstParamites[i];
			if (!paramite.m_bInGroup && paramite != this && paramite.IsActiveInGameplay() && !paramite.Dead && paramite.SmartSplineController != null && paramite.SmartSplineController.BezierSplineGO == bezierSplineGO)
			{
				float fOtherPosition = paramite.SmartSplineController.m_position.DistanceFromStart;
				if (fOtherPosition > fSpanMin - this.m_fGroupRadius && fOtherPosition < fSpanMax + this.m_fGroupRadius)
				{
					if (fOtherPosition > fSpanMax)
					{
						fSpanMax = fOtherPosition;
					}
					if (fOtherPosition < fSpanMin)
					{
						fSpanMin = fOtherPosition;
					}
					lstCharacters.Add(paramite);
					paramite.m_bInGroup = true;
				}
			}
		}
	}

	private void BrainlessEatEnter()
	{
		this.m_eState = Character.States.Eat;
		this.SetAnimatorFlag(Paramite.AnimatorFlag.tEat);
		this.m_bIsEating = true;
	}

	/// <summary>
	/// Waits out the animator transition, then counts whole loops of the Eat clip with the floor of
	/// normalizedTime. With 3 loops, 3.1 floors to 3 and eating stops. It also stops once the
	/// target becomes null.
	/// </summary>
	private void BrainlessEatExecute()
	{
		if (!this.m_cAnimator.IsInTransition(0))
		{
			if (this.m_cCurrentStateInfo.nameHash == Paramite.m_nEatState)
			{
				if (Mathf.FloorToInt(this.m_cCurrentStateInfo.normalizedTime) >= this.m_cEatLoops.GetDifficultyValue() || this.m_sDisturbedEventData.cTarget == null)
				{
					this.SetState(JAWStateMachine.SMStates.ParamiteBrainlessEatStop, false, false);
				}
			}
		}
	}

	private void BrainlessEatExit()
	{
		this.m_bIsEating = false;
	}

	private void BrainlessEatStopEnter()
	{
		this.m_eState = Character.States.Eat;
		this.SetAnimatorFlag(Paramite.AnimatorFlag.tEatStop);
		// Only meat is destroyed; Abe as the target is left alone. The timer is stopped so Execute
		// starts a fresh random wait.
		if (this.m_sDisturbedEventData.cTarget != null && this.m_sDisturbedEventData.cTarget.GetComponent<Meat>() != null)
		{
			UnityEngine.Object.Destroy(this.m_sDisturbedEventData.cTarget.gameObject);
		}
		this.m_cStopEatTimer.Stop(true);
	}

	/// <summary>
	/// Once back in Idle, the first pass starts a random wait between m_fStopEatWaitMin and
	/// m_fStopEatWaitMax, and the expired timer triggers the next decision.
	/// </summary>
	private void BrainlessEatStopExecute()
	{
		if (this.m_cCurrentStateInfo.nameHash == Paramite.m_nIdleState && !this.m_cAnimator.IsInTransition(0))
		{
			if (this.m_cStopEatTimer.State == Timer.TimerState.Stopped)
			{
				this.m_cStopEatTimer.Start(UnityEngine.Random.Range(this.m_fStopEatWaitMin, this.m_fStopEatWaitMax));
			}
			else if (this.m_cStopEatTimer.State == Timer.TimerState.Expired)
			{
				// Sharing Abe's lift while he rides it: pounces, turning first if needed, with
				// lethal damage and a ragdoll at 28 percent of the pounce.
				if (this.m_cLiftHitTransform != null && this.m_cLiftHitTransform == App.abe.m_cLiftHitTransform && App.abe.RidingElevator())
				{
					if (!base.IsFacing(App.abe.transform))
					{
						this.SetState(JAWStateMachine.SMStates.ParamiteBrainlessTurn, false, false);
						this.EnqueueState(JAWStateMachine.SMStates.ParamiteBrainlessPounce);
					}
					else
					{
						this.SetState(JAWStateMachine.SMStates.ParamiteBrainlessPounce, false, false);
					}
					this.m_bAbeCannotSurviveAttack = true;
					this.m_bRagdollFromAttack = true;
					return;
				}
				// A lone paramite (group of itself) goes back to following; with company it
				// chases.
				if (this.m_lstParamitesInMyGroup.Count <= 1)
				{
					this.GoToFollow();
				}
				else
				{
					this.GoToChase();
				}
			}
		}
	}

	private void BrainlessEatStopExit()
	{
	}

	private void BrainlessHissAnyEnter()
	{
		this.m_eState = Character.States.Hiss;
		this.SetAnimatorFlag(Paramite.AnimatorFlag.tHissAny);
	}

	private void BrainlessHissAnyExecute()
	{
		if (this.m_cCurrentStateInfo.nameHash == Paramite.m_nIdleState && !this.m_cAnimator.IsInTransition(0))
		{
			if (base.StatesAreQueued)
			{
				this.NextState();
			}
			else
			{
				this.ProcessExitState();
			}
		}
	}

	private void BrainlessHissAnyExit()
	{
	}

	/// <summary>
	/// Scales root motion so the fixed 2.8 unit clip covers m_fActualJumpDisplacement, and turns
	/// gravity off until BrainlessJumpExit restores it.
	/// </summary>
	private void BrainlessJumpEnter()
	{
		this.m_eState = Character.States.Jump;
		this.SetAnimatorFlag(Paramite.AnimatorFlag.tJump);
		this.m_bJAWTMActive = true;
		this.m_fJAWTMScale = this.m_fActualJumpDisplacement / 2.8f;
		base.GravityEnabled = false;
	}

	/// <summary>
	/// The jump ends when the animator settles back in Movement, and the paramite keeps running
	/// into the next state.
	/// </summary>
	private void BrainlessJumpExecute()
	{
		if (this.m_cCurrentStateInfo.nameHash == Paramite.m_nMovementState && !this.m_cAnimator.IsInTransition(0))
		{
			if (base.StatesAreQueued)
			{
				this.NextState();
			}
			else
			{
				this.ProcessExitState();
			}
		}
	}

	private void BrainlessJumpExit()
	{
		base.GravityEnabled = true;
		this.m_bJAWTMActive = false;
	}

	/// <summary>
	/// Crossfades straight to Pounce, records the side of Abe and the start distance, and enables
	/// contact kills until BrainlessPounceExit.
	/// </summary>
	private void BrainlessPounceEnter()
	{
		this.m_eState = Character.States.Pounce;
		this.ClearAnimatorFlags();
		this.m_cAnimator.CrossFade(Paramite.m_nPounceState, 0.05f, 0, 0f);
		if (this.SmartSplineController.m_position.DistanceFromStart < App.abe.SmartSplineController.m_position.DistanceFromStart)
		{
			this.m_eSideOfAbeBeforePounce = Paramite.Direction.Left;
		}
		else
		{
			this.m_eSideOfAbeBeforePounce = Paramite.Direction.Right;
		}
		this.m_fDistancePounceStarted = this.SmartSplineController.m_position.DistanceFromStart;
		this.CanKill = true;
		float fEdgeDistance = 0f;
		float fPounceDisplacement = m_fPounceDisplacement;
		if (!this.FacingRight)
		{
			fPounceDisplacement = -fPounceDisplacement;
		}
		// An edge within the pounce distance scales the leap to stop 0.5 short of it: an edge at
		// 3.5 gives 3.0 / 5.218, about 0.575.
		if (this.CheckForEdgeBetweenPlayerControllerAndDisplacement(fPounceDisplacement, 0.75f, out fEdgeDistance))
		{
			fEdgeDistance -= 0.5f;
			this.m_bJAWTMActive = true;
			this.m_fJAWTMScale = fEdgeDistance / m_fPounceDisplacement;
		}
	}

	private void BrainlessPounceExecute()
	{
		if (!this.m_cAnimator.IsInTransition(0))
		{
			if (this.m_bRagdollFromAttack)
			{
				// The elevator attack ragdolls the paramite partway through the leap instead of
				// waiting for the clip to end.
				if (this.m_cCurrentStateInfo.normalizedTime > 0.28f)
				{
					base.ForceToRagdoll();
				}
			}
			else if (this.m_cCurrentStateInfo.nameHash == Paramite.m_nIdleState)
			{
				// Back in Idle: a dead Abe becomes the meal. A cornered or following paramite
				// still on its original side resumes following; if it passed Abe it turns and runs
				// back through FollowReturnToFollow. Any other brain resumes the chase.
				if (App.getInstance().m_Abe.Dead)
				{
					this.m_sDisturbedEventData.cTarget = App.getInstance().m_Abe.transform;
					this.GoToEat();
				}
				else if (this.m_eBrain == Paramite.ParamiteBrain.Cornered || this.m_eBrain == Paramite.ParamiteBrain.Follow)
				{
					if ((this.m_eSideOfAbeBeforePounce == Paramite.Direction.Left && this.SmartSplineController.m_position.DistanceFromStart < App.abe.SmartSplineController.m_position.DistanceFromStart) || (this.m_eSideOfAbeBeforePounce == Paramite.Direction.Right && this.SmartSplineController.m_position.DistanceFromStart > App.abe.SmartSplineController.m_position.DistanceFromStart))
					{
						this.GoToFollow();
					}
					else
					{
						this.SetState(JAWStateMachine.SMStates.ParamiteBrainlessTurn, true, false);
						this.EnqueueState(JAWStateMachine.SMStates.ParamiteFollowReturnToFollow);
					}
				}
				else
				{
					this.GoToChase();
				}
			}
		}
	}

	private void BrainlessPounceExit()
	{
		this.CanKill = false;
		this.m_bJAWTMActive = false;
	}

	/// <summary>
	/// Ends only when a state is queued (GoToCornered queues CorneredIdle); it never calls
	/// ProcessExitState, so it stays in Pump Idle until one is.
	/// </summary>
	private void BrainlessPumpEnter()
	{
		this.m_eState = Character.States.Pump;
		this.SetAnimatorFlag(Paramite.AnimatorFlag.tPump);
	}

	private void BrainlessPumpExecute()
	{
		if (this.m_cCurrentStateInfo.nameHash == Paramite.m_nPumpIdleState && !this.m_cAnimator.IsInTransition(0) && base.StatesAreQueued)
		{
			this.NextState();
		}
	}

	private void BrainlessPumpExit()
	{
	}

	/// <summary>
	/// A cornered paramite stepping toward a corner can kill Abe on contact.
	/// </summary>
	private void BrainlessStepEnter()
	{
		this.m_eState = Character.States.Step;
		this.SetAnimatorFlag(Paramite.AnimatorFlag.tMovement);
		if (this.m_eBrain == Paramite.ParamiteBrain.Cornered)
		{
			this.CanKill = true;
		}
	}

	/// <summary>
	/// Stops early at a wall or edge, dropping to walk speed, or else after one full clip
	/// (normalizedTime above 1), then continues the queue or exit state.
	/// </summary>
	private void BrainlessStepExecute()
	{
		if (this.CheckForWallOrEdge(1f, false))
		{
			this.SetMovementSpeedPreset(Paramite.MovementSpeedPreset.Walk);
			if (base.StatesAreQueued)
			{
				this.NextState();
			}
			else
			{
				this.ProcessExitState();
			}
		}
		else if (!this.m_cAnimator.IsInTransition(0) && this.m_cCurrentStateInfo.normalizedTime > 1f)
		{
			if (base.StatesAreQueued)
			{
				this.NextState();
			}
			else
			{
				this.ProcessExitState();
			}
		}
	}

	private void BrainlessStepExit()
	{
		this.CanKill = false;
	}

	/// <summary>
	/// Rotation is taken off the spline for the turn and handed back in BrainlessTurnExit.
	/// </summary>
	private void BrainlessTurnEnter()
	{
		this.m_eState = Character.States.Turn;
		this.SetAnimatorFlag(Paramite.AnimatorFlag.tTurn);
		this.SmartSplineController.RotatingOffSpline = true;
		if (this.m_eBrain == Paramite.ParamiteBrain.Cornered)
		{
			this.CanKill = true;
		}
	}

	/// <summary>
	/// A fleeing paramite can still trip Abe while turning.
	/// </summary>
	private void BrainlessTurnExecute()
	{
		if (this.m_eBrain == Paramite.ParamiteBrain.Flee)
		{
			this.CheckTripAbe();
		}
		// The turn is done when the animator is not heading into Turn, the tTurn trigger has been
		// consumed, and it is either out of Turn or already transitioning away. This stops the
		// check from passing on the frame before the turn starts.
		if (this.m_cNextStateInfo.nameHash != Paramite.m_nTurnState && (!this.Animator.GetBool(Paramite.AnimatorFlag.tTurn.ToString()) && (this.m_cCurrentStateInfo.nameHash != Paramite.m_nTurnState || this.m_cAnimator.IsInTransition(0))))
		{
			if (base.StatesAreQueued)
			{
				this.NextState();
			}
			else
			{
				this.ProcessExitState();
			}
		}
	}

	private void BrainlessTurnExit()
	{
		this.SmartSplineController.RotatingOffSpline = false;
		this.CanKill = false;
	}

	private void BrainlessUnpumpEnter()
	{
		this.m_eState = Character.States.Pump;
		this.SetAnimatorFlag(Paramite.AnimatorFlag.tUnpump);
	}

	private void BrainlessUnpumpExecute()
	{
		if (this.m_cCurrentStateInfo.nameHash == Paramite.m_nIdleState && !this.m_cAnimator.IsInTransition(0))
		{
			if (base.StatesAreQueued)
			{
				this.NextState();
			}
			else
			{
				this.ProcessExitState();
			}
		}
	}

	private void BrainlessUnpumpExit()
	{
	}

	/// <summary>
	/// Waits idle in the Chase brain until Abe is reachable again or meat turns up.
	/// </summary>
	private void ChaseLostTargetEnter()
	{
		this.m_eBrain = Paramite.ParamiteBrain.Chase;
		this.m_eState = Character.States.Idle;
		this.SetAnimatorFlag(Paramite.AnimatorFlag.tIdle);
	}

	private void ChaseLostTargetExecute()
	{
		Abe abe = App.getInstance().m_Abe;
		if (this.TargetOnSameFloor(abe) && this.SmartSplineController.BezierSplineGO == abe.SmartSplineController.BezierSplineGO && !this.CheckForEdgeBetweenPlayerControllers(abe.SmartSplineController, 0.5f) && !this.CheckForWall(abe.transform, 1f))
		{
			this.GoToChase();
			return;
		}
		if (this.DisturbedByMeat())
		{
			this.GoToEat();
			return;
		}
	}

	private void ChaseLostTargetExit()
	{
	}

	/// <summary>
	/// Restarts the delay from the current difficulty value on each entry, so an earlier pause's
	/// remaining time is discarded.
	/// </summary>
	private void ChasePauseEnter()
	{
		this.m_eBrain = Paramite.ParamiteBrain.Chase;
		this.m_eState = Character.States.Idle;
		this.SetAnimatorFlag(Paramite.AnimatorFlag.tIdle);
		this.m_cChaseDelayTimer.Stop(true);
		this.m_cChaseDelayTimer.Start(this.m_cChaseDelay.GetDifficultyValue());
	}

	private void ChasePauseExecute()
	{
		if (this.m_cChaseDelayTimer.State == Timer.TimerState.Expired)
		{
			this.GoToChase();
		}
	}

	private void ChasePauseExit()
	{
	}

	private void ChaseRunEnter()
	{
		this.m_eBrain = Paramite.ParamiteBrain.Chase;
		this.m_eState = Character.States.Movement;
		// Crossfades only when not already in Movement, so a paramite that is already running does
		// not restart its loop.
		if (this.m_cCurrentStateInfo.nameHash != Paramite.m_nMovementState)
		{
			this.ClearAnimatorFlags();
			this.CrossfadeToState2RandomTime(Paramite.m_nMovementState);
		}
		this.SetMovementSpeedPreset(Paramite.MovementSpeedPreset.FastRun);
	}

	/// <summary>
	/// Meat comes first. With Abe reachable and faced, an edge ahead means jump if a landing is
	/// found or search if not. Within attack range with no wall or edge over the pounce distance,
	/// GoToChase decides the pounce. Losing sight of Abe also goes back through GoToChase.
	/// </summary>
	private void ChaseRunExecute()
	{
		if (this.DisturbedByMeat())
		{
			this.GoToEat();
			return;
		}
		Abe abe = App.getInstance().m_Abe;
		if (this.OnSameLayer(abe.transform) && this.TargetOnSameFloor(abe) && this.SmartSplineController.BezierSplineGO == abe.SmartSplineController.BezierSplineGO && !this.CheckForWall(abe.transform, 1f) && base.IsFacing(abe.transform))
		{
			if (!abe.m_bUsingTransport && this.CheckForEdge(1f, false))
			{
				if (this.WillMakeJump())
				{
					this.SetState(JAWStateMachine.SMStates.ParamiteBrainlessJump, false, false);
					this.m_eExitState = Paramite.ExitState.GoToChase;
					return;
				}
				this.GoToSearch();
			}
			if (this.WithinRangeOnSpline(abe.SmartSplineController, 0f, this.m_fCorneredAttackRange) && !this.CheckForWallOrEdge(m_fPounceDisplacement, false))
			{
				this.GoToChase();
			}
		}
		else
		{
			this.GoToChase();
		}
	}

	private void ChaseRunExit()
	{
	}

	private void CorneredHissEnter()
	{
		this.m_eBrain = Paramite.ParamiteBrain.Cornered;
		this.m_eState = Character.States.Hiss;
		this.SetAnimatorFlag(Paramite.AnimatorFlag.tHiss);
		this.CanKill = true;
	}

	/// <summary>
	/// Waits out transitions; meat comes first. In the hiss clip: Abe within attack range means
	/// pounce, no longer cornered means unpump and follow. Back in Pump Idle, it returns to
	/// CorneredIdle for another timed wait.
	/// </summary>
	private void CorneredHissExecute()
	{
		if (!this.m_cAnimator.IsInTransition(0))
		{
			if (this.DisturbedByMeat())
			{
				this.GoToEat();
			}
			else if (this.m_cCurrentStateInfo.nameHash == Paramite.m_nPumpHissState)
			{
				if (!App.abe.m_bUsingTransport && this.WithinRangeOnSpline(App.getInstance().m_Abe.SmartSplineController, 0f, this.m_fCorneredAttackRange))
				{
					this.KnockAbeOverWhenCornered();
				}
				else if (!this.IsCornered())
				{
					this.SetState(JAWStateMachine.SMStates.ParamiteBrainlessUnpump, false, false);
					this.m_eExitState = Paramite.ExitState.GoToFollow;
				}
			}
			else if (this.m_cCurrentStateInfo.nameHash == Paramite.m_nPumpIdleState)
			{
				this.SetState(JAWStateMachine.SMStates.ParamiteCorneredIdle, false, false);
			}
		}
	}

	private void CorneredHissExit()
	{
		this.CanKill = false;
	}

	/// <summary>
	/// Picks a random hiss wait that shrinks as Abe nears. Defaults: span 7 - 3 = 4; Abe 5 away is
	/// 2 inside the flee range, t = 0.5, giving about 0.126 to 0.38 s. Mathf.Lerp clamps t, so Abe
	/// beyond the flee range gets the far bounds.
	/// </summary>
	private void CorneredIdleEnter()
	{
		this.m_eBrain = Paramite.ParamiteBrain.Cornered;
		this.m_eState = Character.States.Idle;
		this.m_cCorneredHissTimer.Stop(true);
		float fRangeSpan = this.m_fFollowFleeRange - this.m_fCorneredAttackRange;
		float fDistanceInsideFlee = this.m_fFollowFleeRange - Mathf.Abs(this.SmartSplineController.m_position.DistanceFromStart - App.abe.SmartSplineController.m_position.DistanceFromStart);
		float t = fDistanceInsideFlee / fRangeSpan;
		float min = Mathf.Lerp(this.m_fCorneredHissWaitMin, this.m_fCorneredHissWaitAbeCloseMin, t);
		float max = Mathf.Lerp(this.m_fCorneredHissWaitMax, this.m_fCorneredHissWaitAbeCloseMax, t);
		this.m_cCorneredHissTimer.Start(UnityEngine.Random.Range(min, max));
	}

	/// <summary>
	/// Priority order: meat, disturbance by a paramite, pounce range, no longer cornered, then the
	/// hiss timer.
	/// </summary>
	private void CorneredIdleExecute()
	{
		if (this.DisturbedByMeat())
		{
			this.GoToEat();
		}
		else if (this.m_bDisturbedByParamite || this.DisturbedByParamite())
		{
			this.GoToChaseInitial();
		}
		else if (!App.abe.m_bUsingTransport && this.WithinRangeOnSpline(App.getInstance().m_Abe.SmartSplineController, 0f, this.m_fCorneredAttackRange))
		{
			this.KnockAbeOverWhenCornered();
		}
		else if (!this.IsCornered())
		{
			this.SetState(JAWStateMachine.SMStates.ParamiteBrainlessUnpump, false, false);
			this.m_eExitState = Paramite.ExitState.GoToFollow;
		}
		else if (this.m_cCorneredHissTimer.State == Timer.TimerState.Expired)
		{
			this.SetState(JAWStateMachine.SMStates.ParamiteCorneredHiss, false, false);
		}
	}

	private void CorneredIdleExit()
	{
	}

	/// <summary>
	/// Sets the death brain and plays the bee death; these death states have no exit logic.
	/// </summary>
	private void DeathBeesEnter()
	{
		this.m_eBrain = Paramite.ParamiteBrain.Death;
		this.m_eState = Character.States.DeathBees;
		this.SetAnimatorFlag(Paramite.AnimatorFlag.tDeathBees);
	}

	private void DeathBeesExecute()
	{
	}

	private void DeathBeesExit()
	{
	}

	/// <summary>
	/// Leaves m_eBrain unchanged, clears animator triggers and spawns gibs.
	/// </summary>
	private void DeathGrinderEnter()
	{
		this.m_eState = Character.States.DeathGrinder;
		this.SetAnimatorFlag(Paramite.AnimatorFlag.None);
		base.SpawnGibs();
	}

	private void DeathGrinderExecute()
	{
	}

	private void DeathGrinderExit()
	{
	}

	/// <summary>
	/// Plays the impender death flag and ragdolls at once.
	/// </summary>
	private void DeathImpenderEnter()
	{
		this.m_eBrain = Paramite.ParamiteBrain.Death;
		this.m_eState = Character.States.DeathImpender;
		this.SetAnimatorFlag(Paramite.AnimatorFlag.tDeathImpender);
		this.ToRagdoll();
	}

	private void DeathImpenderExecute()
	{
	}

	private void DeathImpenderExit()
	{
	}

	/// <summary>
	/// Positions and rotates off the spline with the spline search off and gravity off, so the web
	/// lowers the paramite. It counts as following Abe, but DisturbedByParamite ignores it while
	/// its brain is Drop.
	/// </summary>
	private void DropDownEnter()
	{
		this.m_eBrain = Paramite.ParamiteBrain.Drop;
		this.m_eState = Character.States.Descend;
		this.SmartSplineController.m_bPositioningOffSplineSearchEnabled = false;
		this.SmartSplineController.PositioningOffSpline = true;
		this.SmartSplineController.RotatingOffSpline = true;
		this.SetAnimatorFlag(Paramite.AnimatorFlag.tDropDown);
		base.GravityEnabled = false;
		if (this.m_cWeb != null)
		{
			this.m_cWeb.EnableWeb();
		}
		this.m_bCurrentlyFollowingAbe = true;
	}

	/// <summary>
	/// On hitting something below it snaps to the spline found there and lands facing Abe's side;
	/// Abe at or left of it, or on another spline, gives the left landing. Then the web detaches.
	/// </summary>
	private void DropDownExecute()
	{
		if (this.m_bHitBelow)
		{
			Abe abe = App.getInstance().m_Abe;
			this.SmartSplineController.Search(false, false, false, false);
			this.SetInitialSplineVariables();
			if (this.m_cSmartSplineController.BezierSplineGO == abe.SmartSplineController.BezierSplineGO)
			{
				if (abe.SmartSplineController.m_position.DistanceFromStart <= this.SmartSplineController.m_position.DistanceFromStart)
				{
					this.SetState(JAWStateMachine.SMStates.ParamiteDropDownLandLeft, false, false);
				}
				else
				{
					this.SetState(JAWStateMachine.SMStates.ParamiteDropDownLandRight, false, false);
				}
			}
			else
			{
				this.SetState(JAWStateMachine.SMStates.ParamiteDropDownLandLeft, false, false);
			}
			this.m_cWeb.Detach();
		}
	}

	private void DropDownExit()
	{
		this.SmartSplineController.PositioningOffSpline = false;
		this.SmartSplineController.RotatingOffSpline = false;
		base.GravityEnabled = true;
	}

	private void DropDownLandLeftEnter()
	{
		this.m_eBrain = Paramite.ParamiteBrain.Drop;
		this.m_eState = Character.States.Land;
		this.SetAnimatorFlag(Paramite.AnimatorFlag.tDropDownLandLeft);
		this.SmartSplineController.RotatingOffSpline = true;
	}

	private void DropDownLandLeftExecute()
	{
		if (this.m_cCurrentStateInfo.nameHash == Paramite.m_nIdleState && !this.m_cAnimator.IsInTransition(0))
		{
			// Landing ends in Idle: the last search point is set if Abe is elsewhere, then it
			// hisses (per difficulty) before chasing, or chases directly.
			this.SetAbeLastPositionAfterDrop();
			if (this.m_cHissBeforeChase.GetDifficultyValue())
			{
				this.SetState(JAWStateMachine.SMStates.ParamiteBrainlessHissAny, false, false);
				this.m_eExitState = Paramite.ExitState.GoToChase;
			}
			else
			{
				this.GoToChase();
			}
		}
	}

	private void DropDownLandLeftExit()
	{
		this.SmartSplineController.RotatingOffSpline = false;
	}

	private void DropDownLandRightEnter()
	{
		this.m_eBrain = Paramite.ParamiteBrain.Drop;
		this.m_eState = Character.States.Land;
		this.SetAnimatorFlag(Paramite.AnimatorFlag.tDropDownLandRight);
		this.SmartSplineController.RotatingOffSpline = true;
	}

	private void DropDownLandRightExecute()
	{
		if (this.m_cCurrentStateInfo.nameHash == Paramite.m_nIdleState && !this.m_cAnimator.IsInTransition(0))
		{
			this.SetAbeLastPositionAfterDrop();
			if (this.m_cHissBeforeChase.GetDifficultyValue())
			{
				this.SetState(JAWStateMachine.SMStates.ParamiteBrainlessHissAny, false, false);
				this.m_eExitState = Paramite.ExitState.GoToChase;
			}
			else
			{
				this.GoToChase();
			}
		}
	}

	private void DropDownLandRightExit()
	{
		this.SmartSplineController.RotatingOffSpline = false;
	}

	/// <summary>
	/// Runs toward the target; m_bIsEating is true during the approach so other paramites are not
	/// set off by this one.
	/// </summary>
	private void EatMoveToTargetEnter()
	{
		this.m_eBrain = Paramite.ParamiteBrain.Eat;
		this.m_eState = Character.States.Movement;
		this.SetMovementSpeedPreset(Paramite.MovementSpeedPreset.Run);
		if (this.m_cCurrentStateInfo.nameHash != Paramite.m_nMovementState)
		{
			this.ClearAnimatorFlags();
			this.CrossfadeToState2RandomTime(Paramite.m_nMovementState);
		}
		this.m_bIsEating = true;
	}

	/// <summary>
	/// A character target is followed through GetTransform. Reaching eat range latches, and once it
	/// can stop safely GoToEat starts eating. Losing the target, layer, floor, spline or facing
	/// before the latch sends it back to GoToFollow.
	/// </summary>
	private void EatMoveToTargetExecute()
	{
		if (this.m_sDisturbedEventData.cTarget != null)
		{
			Transform cTargetTransform = this.m_sDisturbedEventData.cTarget;
			Character character = null;
			character = this.m_sDisturbedEventData.cTarget.GetComponent<Character>();
			if (character != null)
			{
				cTargetTransform = character.GetTransform();
			}
			if (this.OnSameLayer(cTargetTransform) && this.OnSameFloor(cTargetTransform))
			{
				SmartSplineController cTargetSplineController = cTargetTransform.GetComponent<SmartSplineController>();
				if (cTargetSplineController.BezierSplineGO == this.SmartSplineController.BezierSplineGO)
				{
					if (base.IsFacing(cTargetTransform) || this.m_bHasReachedEatTarget)
					{
						if (this.WithinRangeOnSpline(cTargetSplineController, 0f, this.m_fEatRange) || this.m_bHasReachedEatTarget)
						{
							this.m_bHasReachedEatTarget = true;
							if (base.SafeToStopMoving(0f))
							{
								this.m_bHasReachedEatTarget = false;
								this.GoToEat();
							}
						}
						return;
					}
				}
			}
		}
		this.GoToFollow();
	}

	private void EatMoveToTargetExit()
	{
		this.m_bIsEating = false;
	}

	/// <summary>
	/// Starts the movement clip from its beginning; fast run when Abe approaches quickly, else run.
	/// </summary>
	private void FollowFleeEnter()
	{
		this.m_eBrain = Paramite.ParamiteBrain.Flee;
		this.m_eState = Character.States.Movement;
		this.ClearAnimatorFlags();
		this.m_cAnimator.CrossFade(Paramite.m_nMovementState, 0.05f, 0, 0f);
		if (this.AbeMovingQuickly())
		{
			this.SetMovementSpeedPreset(Paramite.MovementSpeedPreset.FastRun);
		}
		else
		{
			this.SetMovementSpeedPreset(Paramite.MovementSpeedPreset.Run);
		}
	}

	/// <summary>
	/// Checks tripping, paramite disturbance and meat first. While Abe is reachable and behind with
	/// a clear path it re-checks cornering. Past the flee midpoint it speeds up if Abe is quick or
	/// re-decides if not; inside it fast-runs or eases toward walk.
	/// </summary>
	private void FollowFleeExecute()
	{
		this.CheckTripAbe();
		if (this.m_bDisturbedByParamite || this.DisturbedByParamite())
		{
			this.GoToChaseInitial();
		}
		else if (this.DisturbedByMeat())
		{
			this.GoToEat();
		}
		else
		{
			Abe abe = App.getInstance().m_Abe;
			if (this.OnSameLayer(abe.transform) && (this.TargetOnSameFloor(abe) || this.IsAboveOnSameFloor(abe.transform)) && this.SmartSplineController.BezierSplineGO == abe.SmartSplineController.BezierSplineGO && !this.CheckForEdgeBetweenPlayerControllers(abe.SmartSplineController, 0.5f) && !this.CheckForWallOrEdge(1f, false) && !base.IsFacing(abe.transform))
			{
				if (!this.CheckForCornered())
				{
					if (!this.WithinRange(Paramite.FollowRange.FollowFleeOut, true))
					{
						if (this.AbeMovingQuickly())
						{
							this.BlendToRun(1f, true);
						}
						else
						{
							this.GoToFollow();
						}
					}
					else if (this.AbeMovingQuickly())
					{
						this.SetMovementSpeedPreset(Paramite.MovementSpeedPreset.FastRun);
					}
					else
					{
						this.BlendToWalk();
					}
				}
			}
			else
			{
				this.GoToFollow();
			}
		}
	}

	private void FollowFleeExit()
	{
	}

	/// <summary>
	/// Walks toward Abe and can kill on contact until FollowFollowExit.
	/// </summary>
	private void FollowFollowEnter()
	{
		this.m_eBrain = Paramite.ParamiteBrain.Follow;
		this.m_eState = Character.States.Movement;
		this.ClearAnimatorFlags();
		this.CrossfadeToState2RandomTime(Paramite.m_nMovementState);
		this.SetMovementSpeedPreset(Paramite.MovementSpeedPreset.Walk);
		this.CanKill = true;
	}

	/// <summary>
	/// Inside the flee midpoint it hands back to GoToFollow, which picks flee or idle. Inside the
	/// idle range it walks, or blends toward a run if Abe is quick. Beyond that it fast-runs to
	/// catch up.
	/// </summary>
	private void FollowFollowExecute()
	{
		if (this.m_bDisturbedByParamite || this.DisturbedByParamite())
		{
			this.GoToChaseInitial();
		}
		else if (this.DisturbedByMeat())
		{
			this.GoToEat();
		}
		else
		{
			Abe abe = App.getInstance().m_Abe;
			if (this.OnSameLayer(abe.transform) && (this.TargetOnSameFloor(abe) || this.IsAboveOnSameFloor(abe.transform)) && this.SmartSplineController.BezierSplineGO == abe.SmartSplineController.BezierSplineGO && !this.CheckForEdgeBetweenPlayerControllers(abe.SmartSplineController, 0.5f) && !this.CheckForWallOrEdge(1f, false) && base.IsFacing(abe.transform))
			{
				if (this.WithinRange(Paramite.FollowRange.FollowFleeOut, true))
				{
					this.GoToFollow();
				}
				else if (this.WithinRange(Paramite.FollowRange.FollowIdle, true))
				{
					if (this.AbeMovingQuickly())
					{
						this.BlendToRun(1f, true);
					}
					else
					{
						this.SetMovementSpeedPreset(Paramite.MovementSpeedPreset.Walk);
					}
				}
				else
				{
					this.SetMovementSpeedPreset(Paramite.MovementSpeedPreset.FastRun);
				}
			}
			else
			{
				this.GoToFollow();
			}
		}
	}

	private void FollowFollowExit()
	{
		this.CanKill = false;
	}

	private void FollowIdleEnter()
	{
		this.m_eBrain = Paramite.ParamiteBrain.Follow;
		this.m_eState = Character.States.Idle;
		if (this.m_cCurrentStateInfo.nameHash != Paramite.m_nIdleState)
		{
			this.ClearAnimatorFlags();
			this.CrossfadeToState2RandomTime(Paramite.m_nIdleState);
		}
		this.SetMovementSpeedPreset(Paramite.MovementSpeedPreset.Walk);
		this.CanKill = true;
	}

	/// <summary>
	/// Stays idle while Abe is faced, reachable and inside the idle ring, unless he rushes face-on;
	/// any other case re-decides through GoToFollow.
	/// </summary>
	private void FollowIdleExecute()
	{
		Abe abe = App.getInstance().m_Abe;
		if (this.m_bDisturbedByParamite || this.DisturbedByParamite())
		{
			this.GoToChaseInitial();
		}
		else if (this.DisturbedByMeat())
		{
			this.GoToEat();
		}
		else if (this.OnSameLayer(abe.transform) && (this.TargetOnSameFloor(abe) || this.IsAboveOnSameFloor(abe.transform)) && this.SmartSplineController.BezierSplineGO == abe.SmartSplineController.BezierSplineGO && !this.CheckForEdgeBetweenPlayerControllers(abe.SmartSplineController, 0.5f) && !this.CheckForWallOrEdge(1f, false))
		{
			if (!this.CheckForCornered())
			{
				if (base.IsFacing(abe.transform))
				{
					if (!this.WithinRange(Paramite.FollowRange.FollowBetweenFleeIdle, true) || (abe.IsFacing(base.transform) && this.AbeMovingQuickly()))
					{
						this.GoToFollow();
					}
				}
				else
				{
					this.GoToFollow();
				}
			}
		}
		else
		{
			this.GoToFollow();
		}
	}

	private void FollowIdleExit()
	{
		this.CanKill = false;
	}

	/// <summary>
	/// Idles in the Follow brain and calls GoToFollow each tick until Abe is followable or meat
	/// appears.
	/// </summary>
	private void FollowLostTargetEnter()
	{
		this.m_eBrain = Paramite.ParamiteBrain.Follow;
		this.m_eState = Character.States.Idle;
		this.SetAnimatorFlag(Paramite.AnimatorFlag.tIdle);
	}

	private void FollowLostTargetExecute()
	{
		if (this.DisturbedByMeat())
		{
			this.GoToEat();
		}
		else
		{
			this.GoToFollow();
		}
	}

	private void FollowLostTargetExit()
	{
	}

	private void FollowLostTargetClearEdgeEnter()
	{
		this.m_eBrain = Paramite.ParamiteBrain.Follow;
		this.m_eState = Character.States.Movement;
		this.ClearAnimatorFlags();
		this.CrossfadeToState2RandomTime(Paramite.m_nMovementState);
		this.SetMovementSpeedPreset(Paramite.MovementSpeedPreset.Run);
	}

	/// <summary>
	/// Runs until no edge lies 4 units behind its facing (the sign is inverted relative to
	/// GoToFollow's probe), then idles as lost target.
	/// </summary>
	private void FollowLostTargetClearEdgeExecute()
	{
		float fEdgeDistance;
		float fProbeDisplacement = 4f;
		if (this.FacingRight)
		{
			fProbeDisplacement *= -1f;
		}
		if (!this.CheckForEdgeBetweenPlayerControllerAndDisplacement(fProbeDisplacement, 0.5f, out fEdgeDistance))
		{
			this.SetState(JAWStateMachine.SMStates.ParamiteFollowLostTarget, false, false);
		}
	}

	private void FollowLostTargetClearEdgeExit()
	{
	}

	private void FollowReturnToFollowEnter()
	{
		this.m_eBrain = Paramite.ParamiteBrain.Follow;
		this.m_eState = Character.States.Movement;
		this.SetAnimatorFlag(Paramite.AnimatorFlag.tMovement);
		this.SetMovementSpeedPreset(Paramite.MovementSpeedPreset.Run);
	}

	/// <summary>
	/// After overshooting in a pounce, runs until it is back on its original side of Abe and
	/// outside the flee range, or until a wall or edge is ahead.
	/// </summary>
	private void FollowReturnToFollowExecute()
	{
		if ((this.m_eSideOfAbeBeforePounce == Paramite.Direction.Left && this.SmartSplineController.m_position.DistanceFromStart < App.abe.SmartSplineController.m_position.DistanceFromStart && !this.WithinRange(Paramite.FollowRange.FollowFlee, true)) || this.CheckForWallOrEdge(1f, false))
		{
			this.GoToFollow();
		}
		else if (this.m_eSideOfAbeBeforePounce == Paramite.Direction.Right && this.SmartSplineController.m_position.DistanceFromStart > App.abe.SmartSplineController.m_position.DistanceFromStart && !this.WithinRange(Paramite.FollowRange.FollowFlee, true))
		{
			this.GoToFollow();
		}
		else if (this.CheckForWallOrEdge(1f, false))
		{
			this.GoToFollow();
		}
	}

	private void FollowReturnToFollowExit()
	{
	}

	private void FollowReturnToStartPositionEnter()
	{
		this.m_eBrain = Paramite.ParamiteBrain.Follow;
		this.m_eState = Character.States.Movement;
		this.SetAnimatorFlag(Paramite.AnimatorFlag.tMovement);
		this.SetMovementSpeedPreset(Paramite.MovementSpeedPreset.Run);
	}

	/// <summary>
	/// Abe within m_fFollowStartRange and reachable starts a chase, not a follow. Meat diverts it.
	/// Arriving at the marker flags the hive as reached so GoToStartPosition starts the patrol.
	/// </summary>
	private void FollowReturnToStartPositionExecute()
	{
		Abe abe = App.abe;
		if (this.OnSameLayer(abe.transform) && this.TargetOnSameFloor(abe) && this.SmartSplineController.BezierSplineGO == abe.SmartSplineController.BezierSplineGO && !this.CheckForWall(abe.transform, 1f) && Mathf.Abs(this.SmartSplineController.m_position.DistanceFromStart - App.abe.SmartSplineController.m_position.DistanceFromStart) <= this.m_fFollowStartRange)
		{
			this.GoToChaseInitial();
		}
		else if (this.DisturbedByMeat())
		{
			this.GoToEat();
		}
		else if (this.AtHivePosition())
		{
			this.m_bReachedHivePosition = true;
			this.GoToStartPosition();
		}
	}

	private void FollowReturnToStartPositionExit()
	{
	}

	private void FollowWaitForAbeEnter()
	{
		this.m_eBrain = Paramite.ParamiteBrain.Follow;
		this.m_eState = Character.States.Idle;
		this.SetAnimatorFlag(Paramite.AnimatorFlag.tIdle);
	}

	/// <summary>
	/// The initial state: waits until Abe is on its spline and floor, within m_fFollowStartRange
	/// and clear of walls and edges, or until meat appears.
	/// </summary>
	private void FollowWaitForAbeExecute()
	{
		Abe abe = App.getInstance().m_Abe;
		if (this.OnSameLayer(abe.transform) && this.TargetOnSameFloor(abe) && this.SmartSplineController.BezierSplineGO == abe.SmartSplineController.BezierSplineGO && !this.CheckForEdgeBetweenPlayerControllers(abe.SmartSplineController, 0.5f) && Mathf.Abs(this.SmartSplineController.m_position.DistanceFromStart - abe.SmartSplineController.m_position.DistanceFromStart) <= this.m_fFollowStartRange && !this.CheckForWall(abe.transform, 1f) && !this.CheckForEdgeBetweenPlayerControllers(abe.SmartSplineController, 0.5f))
		{
			this.GoToFollow();
		}
		else if (this.DisturbedByMeat())
		{
			this.GoToEat();
		}
	}

	private void FollowWaitForAbeExit()
	{
	}

	/// <summary>
	/// Walks slowly and re-rolls the turn distance from the marker. The hiss cooldown starts only
	/// if stopped, so entries after a hiss start it fresh.
	/// </summary>
	private void HiveWalkEnter()
	{
		this.m_eBrain = Paramite.ParamiteBrain.Hive;
		this.m_eState = Character.States.Movement;
		this.SetAnimatorFlag(Paramite.AnimatorFlag.tMovement);
		this.SetMovementSpeedPreset(Paramite.MovementSpeedPreset.Walk);
		this.m_fCurrentHiveWalkRange = UnityEngine.Random.Range(this.m_fHiveWalkRangeMin, this.m_fHiveWalkRangeMax);
		if (this.m_cRandomisationTimer.State == Timer.TimerState.Stopped)
		{
			this.m_cRandomisationTimer.Start(this.m_fHiveRandomisationCooldown);
		}
	}

	/// <summary>
	/// An alert from the group, meat, or Abe within start range interrupts the patrol. A grouped
	/// paramite alerts the rest and chases; a lone one follows.
	/// </summary>
	private void HiveWalkExecute()
	{
		if (this.m_bAlertedByParamite)
		{
			this.m_cRandomisationTimer.Stop(true);
			this.GoToChaseInitial();
		}
		else if (this.DisturbedByMeat())
		{
			this.GoToEat();
		}
		else
		{
			Abe abe = App.getInstance().m_Abe;
			if (this.OnSameLayer(abe.transform) && this.TargetOnSameFloor(abe) && Mathf.Abs(this.SmartSplineController.m_position.DistanceFromStart - abe.SmartSplineController.m_position.DistanceFromStart) <= this.m_fFollowStartRange && !this.CheckForWall(abe.transform, 1f) && !this.CheckForEdgeBetweenPlayerControllers(abe.SmartSplineController, 0.5f))
			{
				this.m_cRandomisationTimer.Stop(true);
				if (this.m_lstParamitesInMyGroup.Count > 1)
				{
					this.AlertGroupToAbe();
					this.GoToChaseInitial();
				}
				else
				{
					this.GoToFollow();
				}
			}
			else
			{
				if (this.m_cRandomisationTimer.State == Timer.TimerState.Expired)
				{
					// Passes on 26 of 101 values with the default 25: the queue is cleared, a hiss
					// plays and HiveWalk is queued after it.
					if (UnityEngine.Random.Range(0, 101) <= this.m_nHiveRandomAnimationChance)
					{
						this.ClearStateQueue();
						this.m_cRandomisationTimer.Stop(true);
						this.SetState(JAWStateMachine.SMStates.ParamiteBrainlessHissAny, false, false);
						this.EnqueueState(JAWStateMachine.SMStates.ParamiteHiveWalk);
						return;
					}
					this.m_cRandomisationTimer.Start(this.m_fHiveRandomisationCooldown);
				}
				this.GoToHive();
				// Picks blending down or up at random each tick, so the walk speed drifts instead
				// of holding one preset.
				int nBlendChoice = UnityEngine.Random.Range(0, 2);
				if (nBlendChoice == 0)
				{
					this.BlendFromRun(0f, true);
				}
				else if (nBlendChoice == 1)
				{
					this.BlendToRun(1f, true);
				}
			}
		}
	}

	private void HiveWalkExit()
	{
	}

	private void SearchIdleEnter()
	{
		this.m_eBrain = Paramite.ParamiteBrain.Search;
		this.m_eState = Character.States.Idle;
		this.SetAnimatorFlag(Paramite.AnimatorFlag.tIdle);
	}

	private void SearchIdleExecute()
	{
	}

	private void SearchIdleExit()
	{
	}

	/// <summary>
	/// Uses the Chase brain, so the run counts as chasing for music and group counts. The search is
	/// not started until the spot is reached.
	/// </summary>
	private void SearchRunToLastAbePositionEnter()
	{
		this.m_eBrain = Paramite.ParamiteBrain.Chase;
		this.m_eState = Character.States.Movement;
		this.SetAnimatorFlag(Paramite.AnimatorFlag.tMovement);
		this.SetMovementSpeedPreset(Paramite.MovementSpeedPreset.FastRun);
		this.m_bSearchStarted = false;
	}

	private void SearchRunToLastAbePositionExecute()
	{
		Abe abe = App.getInstance().m_Abe;
		// Abe reachable means chase. A wall or edge marks the spot unreachable and searches from
		// here. Reaching or passing the last position in the facing direction starts the search
		// timers.
		if (this.TargetOnSameFloor(abe) && this.TargetOnSameFloor(abe) && this.SmartSplineController.BezierSplineGO == abe.SmartSplineController.BezierSplineGO && !this.CheckForEdgeBetweenPlayerControllers(abe.SmartSplineController, 0.5f) && !this.CheckForWall(abe.transform, 1f))
		{
			this.GoToChase();
		}
		else if (this.CheckForWallOrEdge(1f, false))
		{
			this.m_bCantReachLastAbePosition = true;
			this.GoToSearch();
		}
		else if (this.DisturbedByMeat())
		{
			this.GoToEat();
		}
		else if (this.FacingRight)
		{
			if (this.SmartSplineController.m_position.DistanceFromStart >= this.m_fLastAbePosition && this.SmartSplineController.m_position.DistanceFromStart - this.m_fLastAbePosition >= 0f)
			{
				this.SearchStarted();
				this.GoToSearch();
			}
		}
		else if (this.SmartSplineController.m_position.DistanceFromStart <= this.m_fLastAbePosition && this.SmartSplineController.m_position.DistanceFromStart - this.m_fLastAbePosition <= 0f)
		{
			this.SearchStarted();
			this.GoToSearch();
		}
	}

	private void SearchRunToLastAbePositionExit()
	{
	}

	/// <summary>
	/// Re-rolls the patrol half-width on each leg, so turning points vary around the last position.
	/// </summary>
	private void SearchWalkEnter()
	{
		this.m_eBrain = Paramite.ParamiteBrain.Search;
		this.m_eState = Character.States.Movement;
		this.SetAnimatorFlag(Paramite.AnimatorFlag.tMovement);
		this.SetMovementSpeedPreset(Paramite.MovementSpeedPreset.Run);
		this.m_fSearchWalkRange = UnityEngine.Random.Range(this.m_fSearchWalkRangeMin, this.m_fSearchWalkRangeMax);
		if (this.m_cRandomisationTimer.State == Timer.TimerState.Stopped)
		{
			this.m_cRandomisationTimer.Start(this.m_fSearchRandomisationCooldown);
		}
	}

	/// <summary>
	/// The timeout sends it home. Abe reachable: chase if grouped, else follow. Then meat, a random
	/// hiss (71 of 101 by default) that resumes the search through m_eExitState, and after the
	/// speed timer a slowdown to run.
	/// </summary>
	private void SearchWalkExecute()
	{
		if (this.m_cSearchTimeoutTimer.State == Timer.TimerState.Expired)
		{
			this.GoToStartPosition();
		}
		else
		{
			Abe abe = App.abe;
			if (this.OnSameLayer(abe.transform) && this.TargetOnSameFloor(abe) && this.SmartSplineController.BezierSplineGO == abe.SmartSplineController.BezierSplineGO && !this.CheckForEdgeBetweenPlayerControllers(abe.SmartSplineController, 0.5f) && !this.CheckForWall(abe.transform, 1f))
			{
				if (this.m_lstParamitesInMyGroup.Count > 1)
				{
					this.GoToChase();
				}
				else
				{
					this.GoToFollow();
				}
			}
			else if (this.DisturbedByMeat())
			{
				this.GoToEat();
			}
			else
			{
				if (this.m_cRandomisationTimer.State == Timer.TimerState.Expired)
				{
					if (UnityEngine.Random.Range(0, 101) <= this.m_nSearchRandomAnimationChance)
					{
						this.m_cRandomisationTimer.Stop(true);
						this.SetState(JAWStateMachine.SMStates.ParamiteBrainlessHissAny, false, false);
						this.m_eExitState = Paramite.ExitState.GoToSearch;
						return;
					}
					this.m_cRandomisationTimer.Start(this.m_fSearchRandomisationCooldown);
				}
				if (this.m_cSearchSpeedReductionTimer.State == Timer.TimerState.Expired)
				{
					this.BlendFromFastRunToRun();
				}
				if (this.CheckForWallOrEdge(1f, false))
				{
					this.SetState(JAWStateMachine.SMStates.ParamiteBrainlessTurn, true, false);
					this.m_eExitState = Paramite.ExitState.GoToSearch;
				}
				else if (this.m_cLastAbeBezierSpline == this.SmartSplineController.BezierSplineGO)
				{
					// Patrols around the last position: with last 20 and range 3.5, facing right
					// turns at 23.5 or more and facing left at 16.5 or less. On another spline it
					// gives up and heads home.
					if (this.FacingRight)
					{
						if (this.SmartSplineController.m_position.DistanceFromStart >= this.m_fLastAbePosition + this.m_fSearchWalkRange)
						{
							this.SetState(JAWStateMachine.SMStates.ParamiteBrainlessTurn, true, false);
							this.m_eExitState = Paramite.ExitState.GoToSearch;
						}
					}
					else if (this.SmartSplineController.m_position.DistanceFromStart <= this.m_fLastAbePosition - this.m_fSearchWalkRange)
					{
						this.SetState(JAWStateMachine.SMStates.ParamiteBrainlessTurn, true, false);
						this.m_eExitState = Paramite.ExitState.GoToSearch;
					}
				}
				else
				{
					this.GoToStartPosition();
				}
			}
		}
	}

	private void SearchWalkExit()
	{
	}

	/// <summary>
	/// Scratches until the bees stop targeting this paramite, then StungScratchStop idles and
	/// continues to follow through m_eExitState.
	/// </summary>
	private void StungScratchEnter()
	{
		this.m_eBrain = Paramite.ParamiteBrain.Stung;
		this.m_eState = Character.States.Scratch;
		this.SetAnimatorFlag(Paramite.AnimatorFlag.tScratch);
	}

	private void StungScratchExecute()
	{
		// Bees that are gone, have no target, or now target another character all end the
		// scratching.
		if (this.m_cBeesAttacking == null || this.m_cBeesAttacking.AttackCharacter == null || this.m_cBeesAttacking.AttackCharacter.transform != base.transform)
		{
			this.SetState(JAWStateMachine.SMStates.ParamiteStungScratchStop, false, false);
			this.m_eExitState = Paramite.ExitState.GoToFollow;
		}
	}

	private void StungScratchExit()
	{
	}

	private void StungScratchStopEnter()
	{
		this.m_eBrain = Paramite.ParamiteBrain.Stung;
		this.m_eState = Character.States.Scratch;
		this.SetAnimatorFlag(Paramite.AnimatorFlag.tIdle);
	}

	private void StungScratchStopExecute()
	{
		if (this.m_cCurrentStateInfo.nameHash == Paramite.m_nIdleState && !this.m_cAnimator.IsInTransition(0))
		{
			if (base.StatesAreQueued)
			{
				this.NextState();
			}
			else
			{
				this.ProcessExitState();
			}
		}
	}

	private void StungScratchStopExit()
	{
	}
}
