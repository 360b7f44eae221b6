/*
 * Runs the Elum companion as a table of enter, execute and exit callbacks that Start registers
 * with the JAW state machine. Each frame the active state's execute callback checks triggers in a
 * fixed priority (honey, bees, elevator, Abe's gamespeak, then following) and hands off through
 * GoToFollow, GoToHoney, GoToElevator or DoBeesOutcome. One-shot animation states wait until the
 * animator is back in idle, then run a queued state or ProcessExitState, which dispatches on the
 * m_eExitState left by whoever started them. Update forces falling, elevator and death-howl
 * transitions whatever the current state. StoreState and RestoreState mirror the fields through
 * ElumObjectState, whose IO writes them in a fixed order.
 */
using UnityEngine;
using System.Collections.Generic;

public class Elum : Character, AIMessageDamage
{
	/// <summary>
	/// Coarse mode, written by the Enter callbacks. Update skips its elevator check while it is
	/// Death, and RestoreState skips the checkpoint snap to idle while it is Honey.
	/// </summary>
	public enum ElumBrain
	{
		Normal,
		Honey,
		Death,
		Enter,
		Unmounted
	};
	
	/// <summary>
	/// Each name doubles as an animator parameter name. Awake copies every name except None and
	/// NumItems into m_astrAnimatorFlags, so NumItems must stay last: its value 13 minus 1 gives
	/// the 12 slots that the 12 real flags fill.
	/// </summary>
	public enum AnimatorFlag
	{
		None,
		tIdle,
		tMovement,
		tTurn,
		tEat,
		tScratch,
		tShake,
		tSpeak,
		tHowl,
		tMountLeft,
		tMountRight,
		tDismountLeft,
		tDismountRight,
		NumItems		
	};

	/// <summary>
	/// Voice line to pair with a gamespeak reaction. It is picked when a word is heard or a bee
	/// outcome is chosen, and ElumGamespeak posts one sound event for each value except None.
	/// </summary>
	public enum GamespeakSFX
	{
		None,
		Happy,
		Sad,
		Fart,
		Laugh,
		Whistle,
		ScratchGrunt
	}
	
	/// <summary>
	/// Where ProcessExitState sends control once a one-shot animation state has played back to
	/// idle.
	/// </summary>
	public enum ExitState
	{
		GoToFollow,
		GoToHoney,
		DoBeesOutcome,
		GoToElevator
	};
	
	/// <summary>
	/// SetMovementPreset turns each preset into a pair of movement and speed animator values built
	/// from the min/max constants below.
	/// </summary>
	private enum MovementPreset
	{
		WalkSlow,
		Walk,
		Run
	};
	
	/// <summary>
	/// Hashes of full animator state paths. Execute callbacks compare m_cCurrentStateInfo.nameHash
	/// against m_nUnmountedIdleState to tell when a one-shot clip has finished and returned to
	/// idle.
	/// </summary>
	public static int m_nUnmountedIdleState = Animator.StringToHash("Normal.Idle");
	public static int m_nNormalMovementState = Animator.StringToHash("Normal.Movement");
	public static int m_nNormalEatState = Animator.StringToHash("Normal.Eat");
	public static int m_nMountLeftState = Animator.StringToHash("Normal.Mount Left");
	public static int m_nMountRightState = Animator.StringToHash("Normal.Mount Right");
	public static int m_nFallState = Animator.StringToHash("Normal.Fall");
	public static int m_nLandState = Animator.StringToHash("Normal.Land"); 
	
	const float m_fRideElevatorStopDistance = 1.1f; 
	/// <summary>
	/// Bounds for the preset pairs: WalkSlow uses (0, 0), Walk uses (0, 1) and Run uses (1, 1) as
	/// (movement, speed).
	/// </summary>
	const float m_fMovementMin = 0.0f;
	const float m_fMovementMax = 1.0f;
	const float m_fSpeedMin = 0.0f;
	const float m_fSpeedMax = 1.0f;
		
	/// <summary>
	/// EnterSceneExecute stops walking in once Abe is this close, measured by StopFollowing with
	/// height ignored. The gizmo draws this radius too.
	/// </summary>
	public float m_fStopRange = 2.0f;
	/// <summary>
	/// While moving, GoToFollow stops once Abe is within this horizontal distance. It is much
	/// smaller than m_fStartRange, so starting and stopping do not flicker.
	/// </summary>
	private float m_fFollowMeStopRange = 1.5f;
	/// <summary>
	/// While idle, Elum starts following only once Abe is at least this far away in full 3D
	/// distance. For example, Abe 4 units off leaves him idle and Abe 7 units off starts a walk.
	/// </summary>
	public float m_fStartRange = 6.0f;
	/// <summary>
	/// Beyond this 3D distance MoveTowardsAbe picks the run state instead of walk: 7 units gives a
	/// walk, 10 units gives a run.
	/// </summary>
	public float m_fFollowRunRange = 9.0f;
	/// <summary>
	/// Look-ahead distance passed to CheckForEdge; an edge found within it keeps GoToFollow in
	/// idle.
	/// </summary>
	public float m_fFollowEdgeCheckRange = 2.0f;
	/// <summary>
	/// Largest gap in spline distance-from-start between Elum and a honey on his spline at which
	/// DisturbedByHoney reports the honey.
	/// </summary>
	public float m_fHoneyAttractionRange = 20.0f;
	/// <summary>
	/// Spline-distance gap at which walking to honey turns into eating it.
	/// </summary>
	public float m_fHoneyEatRange = 1.0f;
	
	private ElumBrain m_eBrain;
	/// <summary>
	/// Set by FollowWaitEnter and cleared only when the AbeFollowMe word is handled. While it is
	/// true, GoToFollow always chooses the wait state.
	/// </summary>
	private bool m_bWaiting;
	/// <summary>
	/// Latched by Update the first time Abe is seen dead so the howl is started only once. It also
	/// makes BrainlessHowlLoopExecute skip the chant check.
	/// </summary>
	private bool m_bDeathHowl;
	/// <summary>
	/// Lets Kill queue the sad speak and AbeDead reaction only once.
	/// </summary>
	private bool m_bReactedToAbeDeath;	
	/// <summary>
	/// True while a follow, elevator or mounted-empty state is active, since each Enter sets it and
	/// each Exit clears it. RestoreState re-searches the spline when it is restored as true.
	/// </summary>
	public bool m_bFollowingAbe;	
	
	/// <summary>
	/// Honey chosen by DisturbedByHoney. GoToHoney and WithinRangeOfHoney read it, so it must be
	/// filled before they are called.
	/// </summary>
	private HoneyInfo m_sDisturbedByHoneyInfo = new HoneyInfo();
	/// <summary>
	/// Bees swarm found by DisturbedByBees. DoBeesOutcome reads its AttackCharacter, so this must
	/// be set before that runs.
	/// </summary>
	private BeesInfo m_sDisturbedByBeesInfo = new BeesInfo();
	public bool m_bMountable = true;
	/// <summary>
	/// Picks among scratch, shake and step forward while bees attack; it is built in Start.
	/// </summary>
	private AnimationRandomiser m_cBeesAnimationRandomiser;
	/// <summary>
	/// World-space box for hearing Abe while Elum is off screen. Update recentres it each frame
	/// through ResizeHearingBounds.
	/// </summary>
	private Bounds m_cHearingRange;
	/// <summary>
	/// Half-extents: Start doubles them into a size, so (8, 1, 0.5) gives a 16 x 2 x 1 box.
	/// </summary>
	public Vector3 m_vecHearingExtents = new Vector3(8.0f, 1.0f, 0.5f);
	/// <summary>
	/// Copy of the inspector extents taken in Start; it is passed to ResizeHearingBounds each
	/// frame.
	/// </summary>
	private Vector3 m_vecInitialHearingExtents;
	
	private ExitState m_eExitState;
	/// <summary>
	/// Caps BrainlessStepForward at the 2 seconds set in its Enter callback.
	/// </summary>
	private Timer m_cStepForwardTimer = TimerManager.GetTimer(false);
	/// <summary>
	/// Tracks whether the bee shake sound is playing, so its play and stop events are posted once
	/// per attack instead of every outcome.
	/// </summary>
	private bool m_playingBeeAttackSound;
	
	public Transform m_cMountPoint;
	public BezierSplineGOController m_cMountPointController;

	/// <summary>
	/// Filled in Awake with every real AnimatorFlag name; ClearAnimatorFlags resets each one.
	/// </summary>
	private string[] m_astrAnimatorFlags = new string[(int)AnimatorFlag.NumItems - 1];
	
	/// <summary>
	/// Last heard word and its sender. GoToFollow also reads m_eWordSpoken to let Elum walk down to
	/// a lower Abe after AbeFollowMe.
	/// </summary>
	private DisturbedEventData m_sDisturbedEventData = new DisturbedEventData();
	/// <summary>
	/// Set by GoToElevator and the elevator Enter callbacks and cleared by their Exits. While it is
	/// true, Update does not force the elevator states again.
	/// </summary>
	private bool m_bMovingToElevator;
	private GamespeakSFX m_eGamespeakSFX;
	
	/// <summary>
	/// Once GoToFollow starts moving Elum toward a lower Abe, this keeps him moving until he is no
	/// longer above Abe. Landing clears it.
	/// </summary>
	private bool m_bWalkingOffEdge;
	
	/// <summary>
	/// True after the chant stops and the idle trigger has been sent, so the howl state waits for
	/// idle instead of checking the chant again.
	/// </summary>
	private bool m_bExitingHowlLoop;
	
	/// <summary>
	/// One-shot request, consumed by FollowWaitEnter, to snap straight to idle with a zero-length
	/// crossfade instead of blending through the idle trigger.
	/// </summary>
	private bool m_bStopImmediately;
	
	/// <summary>
	/// Honey plus the spline and controller it was matched on, front or back.
	/// </summary>
	public struct HoneyInfo
	{
		public Honey cHoney;
		public BezierSplineGO cHoneySpline;
		public BezierSplineGOController cHoneySplineController;
	}
	
	public struct BeesInfo
	{
		public Bees cBees;
	}
	
	/// <summary>
	/// Word heard this frame and Abe's transform as its sender, filled by DisturbedBySound.
	/// </summary>
	public struct DisturbedEventData
	{
		public Transform m_cTarget;
		public Ear2.Word m_eWordSpoken;
	}
	
	/// <summary>
	/// Save snapshot of the Elum-specific fields. StoreState fills it, RestoreState reads it, and
	/// IO serializes it.
	/// </summary>
	public class ElumObjectState : Character.CharacterObjectState
	{		
		const int nVersion = 0;
		public Elum.ElumBrain m_savedBrain;
		public ElumHoneyInfoState m_savedDisturbedByHoneyInfoState;
		public ElumBeesInfoState m_savedDisturbedByBeesInfoState;
		public BoundsState m_savedHearingRangeState;
		public bool m_savedMountable;
		public Elum.ExitState m_savedExitState;
		public TimerState m_savedStepForwardTimerState;
		public bool m_savedReactedToAbeDeath;
		public bool m_savedDeathHowl;
		public Elum.GamespeakSFX m_savedGamespeakSFX;
		public ElumDisturbedEventDataState m_savedDisturbedEventDataState;
		public bool m_savedHowLoopExit;
		public bool m_bSavedWaiting;
		public bool m_bSavedWalkingOffEdge;
		public bool m_bSavedFollowingAbe;
		public float m_savedAnimatorMovement;
		public bool m_bSavedMovingToElevator;
		public bool m_bSavedPlayingBeeAttackSound;
		public bool m_bSavedStopImmediately;

		public ElumObjectState() {}
		/// <summary>
		/// Copies every Elum field and lets the base constructor copy the character fields. Clone
		/// relies on it.
		/// </summary>
		public ElumObjectState(ElumObjectState state) : base(state)
		{
			m_savedBrain = state.m_savedBrain;
			m_savedDisturbedByHoneyInfoState = state.m_savedDisturbedByHoneyInfoState;
			m_savedDisturbedByBeesInfoState = state.m_savedDisturbedByBeesInfoState;
			m_savedHearingRangeState = state.m_savedHearingRangeState;
			m_savedMountable = state.m_savedMountable;
			m_savedExitState = state.m_savedExitState;
			m_savedStepForwardTimerState = state.m_savedStepForwardTimerState;
			m_savedReactedToAbeDeath = state.m_savedReactedToAbeDeath;
			m_savedDeathHowl = state.m_savedDeathHowl;
			m_savedGamespeakSFX = state.m_savedGamespeakSFX;
			m_savedDisturbedEventDataState = state.m_savedDisturbedEventDataState;
			m_savedHowLoopExit = state.m_savedHowLoopExit;
			m_savedAnimatorMovement = state.m_savedAnimatorMovement;
			m_bSavedWaiting = state.m_bSavedWaiting;
			m_bSavedWalkingOffEdge = state.m_bSavedWalkingOffEdge;
			m_bSavedFollowingAbe = state.m_bSavedFollowingAbe;
			m_bSavedMovingToElevator = state.m_bSavedMovingToElevator;
			m_bSavedPlayingBeeAttackSound = state.m_bSavedPlayingBeeAttackSound;
			m_bSavedStopImmediately = state.m_bSavedStopImmediately;
		}
		
		public override ScriptedObjectState Clone()
		{
			return new ElumObjectState(this);
		}

        /// <summary>
        /// Field order here is the stream layout: a version int first, then each field, then the
        /// base fields. Adding, removing or reordering a line changes the format existing saves
        /// were written with.
        /// </summary>
        public override void IO()
        {
			int nVersion = 0;
            IOStream.IO(ref nVersion);			
			IOStream.IOEnum<Elum.ElumBrain>(ref m_savedBrain);
			App.SaveLoadSystem.IOElumHoneyInfoState(ref m_savedDisturbedByHoneyInfoState);
			App.SaveLoadSystem.IOElumBeesInfoState(ref m_savedDisturbedByBeesInfoState);
			App.SaveLoadSystem.IOBoundsState(ref m_savedHearingRangeState);
			IOStream.IO(ref m_savedMountable);
			IOStream.IOEnum<Elum.ExitState>(ref m_savedExitState);
			App.SaveLoadSystem.IOTimerState(ref m_savedStepForwardTimerState);
			IOStream.IO(ref m_savedReactedToAbeDeath);
			IOStream.IO(ref m_savedDeathHowl);
			IOStream.IOEnum<Elum.GamespeakSFX>(ref m_savedGamespeakSFX);
			App.SaveLoadSystem.IOElumDisturbedEventDataState(ref m_savedDisturbedEventDataState);
			IOStream.IO(ref m_savedHowLoopExit);
			IOStream.IO(ref m_bSavedWaiting);
			IOStream.IO(ref m_bSavedWalkingOffEdge);
			IOStream.IO(ref m_bSavedFollowingAbe);
			IOStream.IO(ref m_savedAnimatorMovement);
			IOStream.IO(ref m_bSavedMovingToElevator);
			IOStream.IO(ref m_bSavedPlayingBeeAttackSound);
			IOStream.IO(ref m_bSavedStopImmediately);
			base.IO();
        }

 		public override SaveLoad.ClassID GetClassID() 
		{
			return SaveLoad.ClassID.ElumObjectState;
		}
	}
		
	/// <summary>
	/// Only an Elum that is not yet active in gameplay is activated, and it starts by walking into
	/// the scene.
	/// </summary>
	public override void Activate()
	{
		if (!IsActiveInGameplay())
		{
			base.Activate();
			ReInitStateMachine(JAWStateMachine.SMStates.ElumEnterScene);
		}
	}
	
	/// <summary>
	/// Collects the animator flag names before base.Awake runs. nCount ends at exactly the array
	/// length because only None and NumItems are skipped.
	/// </summary>
	public override void Awake()
	{				
		int nCount = 0;
		foreach (string strEnumItem in System.Enum.GetNames(typeof(AnimatorFlag)))
		{
			if (strEnumItem != AnimatorFlag.None.ToString() &&
				strEnumItem != AnimatorFlag.NumItems.ToString())
			{
				m_astrAnimatorFlags[nCount] = strEnumItem;
				nCount++;
			}
		}		
		base.Awake();
	}
	
	public override void Start()
	{
		// Registers with Abe, which links the pair for mounting and elevator logic elsewhere.
		App.getInstance().m_Abe.m_cElum = this;		
		m_cMountPointController = m_cMountPoint.GetComponent<BezierSplineGOController>();		
		// Captured before any resize so ResizeHearingBounds always gets the inspector size.
		m_vecInitialHearingExtents = m_vecHearingExtents;
		m_cHearingRange = new Bounds(transform.position, m_vecHearingExtents * 2.0f);
		
		List<JAWStateMachine.SMStates> astrBeesOutcomes = new List<JAWStateMachine.SMStates>();
		astrBeesOutcomes.Add(JAWStateMachine.SMStates.ElumBrainlessScratch);
		astrBeesOutcomes.Add(JAWStateMachine.SMStates.ElumBrainlessShake);
		astrBeesOutcomes.Add(JAWStateMachine.SMStates.ElumBrainlessStepForward);
		// The three bee outcomes are all one-shot states whose exit path leads back to
		// DoBeesOutcome, so the randomiser keeps being rolled while bees attack.
		m_cBeesAnimationRandomiser = new AnimationRandomiser(astrBeesOutcomes, 2);
	
		// Every state the machine can enter must be registered here; SetState and EnqueueState
		// name states by these keys.
		Dictionary<JAWStateMachine.SMStates, JAWState> states = new Dictionary<JAWStateMachine.SMStates, JAWState>
		(
			MyStateMachineComparer.Instance
		);
		states[JAWStateMachine.SMStates.ElumEnterScene]					= new JAWState(EnterSceneEnter,				EnterSceneExecute,				EnterSceneExit);
		states[JAWStateMachine.SMStates.ElumUnmountedFollowIdle]		= new JAWState(FollowIdleEnter, 			FollowIdleExecute,				FollowIdleExit			);
		states[JAWStateMachine.SMStates.ElumUnmountedFollowWalk]		= new JAWState(FollowWalkEnter, 			FollowWalkExecute,				FollowWalkExit			);
		states[JAWStateMachine.SMStates.ElumUnmountedFollowRun]			= new JAWState(FollowRunEnter, 				FollowRunExecute,				FollowRunExit			);
		states[JAWStateMachine.SMStates.ElumUnmountedFollowWalkClose]	= new JAWState(FollowWalkCloseEnter, 		FollowWalkCloseExecute,			FollowWalkCloseExit		);
		states[JAWStateMachine.SMStates.ElumUnmountedFollowWait]		= new JAWState(FollowWaitEnter, 			FollowWaitExecute,				FollowWaitExit			);
		states[JAWStateMachine.SMStates.ElumUnmountedHoneyWalk]			= new JAWState(HoneyWalkEnter,				HoneyWalkExecute,				HoneyWalkExit			);
		states[JAWStateMachine.SMStates.ElumUnmountedHoneyEat]			= new JAWState(HoneyEatEnter, 				HoneyEatExecute,				HoneyEatExit			);
		states[JAWStateMachine.SMStates.ElumUnmountedElevatorCentre]	= new JAWState(ElevatorCentreEnter, 		ElevatorCentreExecute,			ElevatorCentreExit		);
		states[JAWStateMachine.SMStates.ElumUnmountedElevatorRide]		= new JAWState(ElevatorRideEnter, 			ElevatorRideExecute,			ElevatorRideExit		);
		states[JAWStateMachine.SMStates.ElumBrainlessTurn]				= new JAWState(BrainlessTurnEnter, 			BrainlessTurnExecute,			BrainlessTurnExit		);
		states[JAWStateMachine.SMStates.ElumBrainlessScratch]			= new JAWState(BrainlessScratchEnter, 		BrainlessScratchExecute, 		BrainlessScratchExit 	);
		states[JAWStateMachine.SMStates.ElumBrainlessShake]				= new JAWState(BrainlessShakeEnter, 		BrainlessShakeExecute, 			BrainlessShakeExit 		);
		states[JAWStateMachine.SMStates.ElumBrainlessStepForward]		= new JAWState(BrainlessStepForwardEnter, 	BrainlessStepForwardExecute,	BrainlessStepForwardExit);
		states[JAWStateMachine.SMStates.ElumBrainlessSpeak]				= new JAWState(BrainlessSpeakEnter, 		BrainlessSpeakExecute, 			BrainlessSpeakExit 		);
		states[JAWStateMachine.SMStates.ElumBrainlessHowlLoop]			= new JAWState(BrainlessHowlLoopEnter, 		BrainlessHowlLoopExecute, 		BrainlessHowlLoopExit 	);
		states[JAWStateMachine.SMStates.ElumBrainlessFall]				= new JAWState(BrainlessFallEnter, 			BrainlessFallExecute,			BrainlessFallExit		);		
		states[JAWStateMachine.SMStates.ElumBrainlessLand]				= new JAWState(BrainlessLandEnter, 			BrainlessLandExecute,			BrainlessLandExit		);		
		states[JAWStateMachine.SMStates.ElumDeathGib]					= new JAWState(DeathGibEnter, 				DeathGibExecute,				DeathGibExit			);
		states[JAWStateMachine.SMStates.ElumMounted]					= new JAWState(MountedEnter, 				MountedExecute,					MountedExit				);
		states[JAWStateMachine.SMStates.ElumUnmount]					= new JAWState(UnmountEnter, 				UnmountExecute,					UnmountExit				);
		states[JAWStateMachine.SMStates.ElumEmpty]						= new JAWState(EmptyEnter, 					EmptyExecute,					EmptyExit				);
		states[JAWStateMachine.SMStates.ElumUnmountedAbeDead]			= new JAWState(AbeDeadEnter, 				AbeDeadExecute,					AbeDeadExit				);

		// An Elum already active in gameplay skips the walk-in and begins in follow idle.
		if (!IsActiveInGameplay())
		{
			Init(states, JAWStateMachine.SMStates.ElumEnterScene, Character.Types.Elum, 0.07f, true);
		}
		else
		{
			Init(states, JAWStateMachine.SMStates.ElumUnmountedFollowIdle, Character.Types.Elum, 0.07f, true);
		}
		
		// Snaps to the ground before base.Start so the first Update does not see him off the
		// ground and force a fall.
		Ground();
		
		base.Start();
	}
	
	public override void Update()
	{
		// Keeps the hearing box centred on Elum before any state reads it this frame.
		ResizeHearingBounds(ref m_cHearingRange, m_vecInitialHearingExtents);
		
		// Make sure he ends up in the falling state (that the player can control him).
		if(!Dead && !m_bOnGround && m_eState != Character.States.Fall)
		{
			// Reinit rather than SetState so the fall starts at once, whatever the current state
			// or queue.
			ReInitStateMachine(JAWStateMachine.SMStates.ElumBrainlessFall);
		}
		
		base.Update();
		
		// Skipped while already heading to an elevator, dead, falling or landing, so those states
		// are not torn down every frame.
		if(!m_bMovingToElevator && m_eBrain != ElumBrain.Death && m_eState != Character.States.Fall && m_eState != Character.States.Land)
		{
			// Catches riding an elevator or standing on a lift whose LiftController reports it is
			// not in its station.
			if(RidingElevator() || (m_cLiftHitTransform != null && m_cLiftHitTransform.parent.GetComponent<LiftController>() != null && !m_cLiftHitTransform.parent.GetComponent<LiftController>().InStation))
			{
				// Forced reinit because this can interrupt any state, including one-shot
				// animations.
				GoToElevator(true);
			}
		}
		
		// Runs once because m_bDeathHowl latches; the howl state then waits for idle before
		// calling GoToFollow.
		if (m_bDeathHowl == false && App.abe.Dead == true)
		{
			ReInitStateMachine(JAWStateMachine.SMStates.ElumBrainlessHowlLoop);
			
			m_bDeathHowl = true;
		}
	}
	
	/// <summary>
	/// Dispatches on whatever the state that started the current one-shot animation left in
	/// m_eExitState.
	/// </summary>
	void ProcessExitState()
	{
		switch (m_eExitState)
		{
			case ExitState.GoToHoney:			GoToHoney();							break;
			case ExitState.GoToFollow:			GoToFollow();							break;
			case ExitState.DoBeesOutcome:		DoBeesOutcome();						break;
			case ExitState.GoToElevator:		GoToElevator(false);					break;
		}
	}
		
	/// <summary>
	/// Spawns at most one ragdoll, and only after death. Elum is deactivated only if the base call
	/// actually produced one.
	/// </summary>
	protected override void SpawnRagdoll()
    {
        if (Dead && m_instantiatedRagdoll == null)
		{
        	base.SpawnRagdoll();

            // Disable the Elum.
            if (m_instantiatedRagdoll != null)
            {
				Active = false;
            }
        }
	}

	/// <summary>
	/// Chooses the death from the damage type: explosion gibs, death plane deactivates and flags,
	/// falling meat ragdolls, and any other type leaves the state alone.
	/// </summary>
	private void Kill(TakeDamageMessage cTakeDamageMessage)
	{
		switch (cTakeDamageMessage.Type)
		{
			case TakeDamageMessage.Types.Explosion:
				ReInitStateMachine(JAWStateMachine.SMStates.ElumDeathGib);
				break;

			case TakeDamageMessage.Types.DeathPlane:
				Active = false;
				m_bDiedFromDeathPlane = true;
				break;

			case TakeDamageMessage.Types.FallingMeat:
				ToRagdoll();
				break;
        }

        // If Abe is already dead, Elum plays one sad speak and then settles into the AbeDead idle.
        if (App.abe.Dead == true && m_bReactedToAbeDeath == false)
        {
            m_bReactedToAbeDeath = true;

			ReInitStateMachine(JAWStateMachine.SMStates.ElumBrainlessSpeak);
			EnqueueState(JAWStateMachine.SMStates.ElumUnmountedAbeDead);
			m_eGamespeakSFX = GamespeakSFX.Sad;
        }
	}
	
	/// <summary>
	/// fDirection is +1 facing right and -1 facing left, so the edge probe points ahead of Elum.
	/// The measured edge distance is not used.
	/// </summary>
	private bool CheckForWallOrEdgeDoingBeeOutcome()
	{
		float fEdgeDistance = 0.0f;
		
		float fDirection = 1.0f;
		
		if(!FacingRight)
		{
			fDirection = -fDirection;
		}
		
		if(CheckForWall(2.0f, 1.0f) || CheckForEdgeBetweenPlayerControllerAndDisplacement(fDirection, 0.5f, out fEdgeDistance))
		{
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Chooses the next step of a bee attack. Each branch sets DoBeesOutcome as the exit state, so
	/// every turn or random animation ends by coming back here until the bees stop attacking.
	/// </summary>
	private void DoBeesOutcome()
	{
		// Turning away first keeps the scratch, shake or step forward from taking Elum into a wall
		// or off an edge.
		if(CheckForWallOrEdgeDoingBeeOutcome())
		{
			SetState(JAWStateMachine.SMStates.ElumBrainlessTurn, true, false);
			m_eExitState = ExitState.DoBeesOutcome;
		}
		else if(m_sDisturbedByBeesInfo.cBees.AttackCharacter == this)
		{
			// m_eNextState is then checked to see which outcome the randomiser chose, so only
			// scratch gets the grunt.
			SetState(m_cBeesAnimationRandomiser.Randomise());
			if (m_eNextState == JAWStateMachine.SMStates.ElumBrainlessScratch)
			{
				m_eGamespeakSFX = GamespeakSFX.ScratchGrunt;
			}
			else
			{
				m_eGamespeakSFX = GamespeakSFX.None;
			}
			if(!m_playingBeeAttackSound)
			{
				m_playingBeeAttackSound = true;
				AkSoundEngine.PostEvent("Play_elum_shake", gameObject);
			}
			m_eExitState = ExitState.DoBeesOutcome;						
		}
		else
		{
			// Bees have moved on, so the shake sound is stopped once and Elum goes back to
			// following.
			if(m_playingBeeAttackSound)
			{
				m_playingBeeAttackSound = false;
				AkSoundEngine.PostEvent("Stop_elum_voice_shake_bees", gameObject);
			}
			
			GoToFollow();
		}
	}
	
	/// <summary>
	/// Any recorded honey is disabled before the search, whether or not bees are found. The first
	/// swarm whose AttackCharacter is Elum is stored and wins.
	/// </summary>
	bool DisturbedByBees()
	{
		if (m_sDisturbedByHoneyInfo.cHoney != null)
		{
			m_sDisturbedByHoneyInfo.cHoney.m_bEnabled = false;
		}
		
		for (int nBeesLoop = 0; nBeesLoop < Bees.m_lstBees.Count; ++nBeesLoop)
		{
			if (Bees.m_lstBees[nBeesLoop].AttackCharacter == this)
			{
				m_sDisturbedByBeesInfo.cBees = Bees.m_lstBees[nBeesLoop];

				return true;
			}
		}
				
		return false;
	}
	
	/// <summary>
	/// Returns true, if there is a honey nearby which is within Elum's influence range.
	/// </summary>
	bool DisturbedByHoney()
	{
		Honey cHoney = null;
		BezierSplineGO cHoneySplineGO = null;
		BezierSplineGOController cHoneySplineGOController = null;
		
		for (int nNumHoney = 0; nNumHoney < Honey.m_lstHoney.Count; ++nNumHoney)
		{			
			if (Honey.m_lstHoney[nNumHoney].m_bEnabled == true)
			{
				// Check the spline the Elum is on with the associated honey's front and back splines.
				if (Honey.m_lstHoney[nNumHoney].m_cFrontSpline == SmartSplineController.BezierSplineGO)
				{
					cHoney = Honey.m_lstHoney[nNumHoney];
					cHoneySplineGO = Honey.m_lstHoney[nNumHoney].m_cFrontSpline;
					cHoneySplineGOController = Honey.m_lstHoney[nNumHoney].m_cFrontSplineController;
					break;
				}
				else if (Honey.m_lstHoney[nNumHoney].m_cBackSpline == SmartSplineController.BezierSplineGO)
				{
					cHoney = Honey.m_lstHoney[nNumHoney];
					cHoneySplineGO = Honey.m_lstHoney[nNumHoney].m_cBackSpline;
					cHoneySplineGOController = Honey.m_lstHoney[nNumHoney].m_cBackSplineController;
					break;
				}
			}
		}

		if (cHoney != null)
		{
			if (Mathf.Abs(SmartSplineController.m_position.DistanceFromStart - cHoneySplineGOController.m_position.DistanceFromStart) <= m_fHoneyAttractionRange)
			{
				m_sDisturbedByHoneyInfo.cHoney = cHoney;
				m_sDisturbedByHoneyInfo.cHoneySpline = cHoneySplineGO;
				m_sDisturbedByHoneyInfo.cHoneySplineController = cHoneySplineGOController;
				
				return true;
			}
		}
		
		// Cleared on a miss so later code never acts on a stale honey.
		m_sDisturbedByHoneyInfo.cHoney = null;
		m_sDisturbedByHoneyInfo.cHoneySpline = null;
		m_sDisturbedByHoneyInfo.cHoneySplineController = null;

		return false;
	}

	/// <summary>
	/// Turns the word recorded by DisturbedBySound into a one-shot reaction. Most words then return
	/// to following through the exit state; Wait queues the wait state instead.
	/// </summary>
	private void DoDisturbedBySoundOutcome()
	{
		switch (m_sDisturbedEventData.m_eWordSpoken)
		{
			// No exit state is set here because BrainlessHowlLoopExecute calls GoToFollow itself.
			case Ear2.Word.AbeChant:
				SetState(JAWStateMachine.SMStates.ElumBrainlessHowlLoop);
				break;
				
			case Ear2.Word.AbeHello:
			case Ear2.Word.AbeWhistle1:
			case Ear2.Word.AbeWhistle2:
			case Ear2.Word.AbeLaugh:				
			case Ear2.Word.AbeAllOYa:
				SetState(JAWStateMachine.SMStates.ElumBrainlessSpeak);
				m_eExitState = ExitState.GoToFollow;
				break;
				
			case Ear2.Word.AbeWait:
				// The queue is cleared so older queued states cannot run between the speak and the
				// wait.
				ClearStateQueue();
				SetState(JAWStateMachine.SMStates.ElumBrainlessSpeak);
				EnqueueState(JAWStateMachine.SMStates.ElumUnmountedFollowWait);						
				break;
				
			case Ear2.Word.AbeFollowMe:
				// Clearing m_bWaiting here is what lets GoToFollow leave the wait state.
				m_bWaiting = false;
				ClearStateQueue();
				SetState(JAWStateMachine.SMStates.ElumBrainlessSpeak);
				m_eExitState = ExitState.GoToFollow;
				break;
				
			case Ear2.Word.AbeFart:
				// The integer form of Random.Range excludes its maximum, so nRand is 0 (shake) or
				// 1 (scratch).
				int nRand = Random.Range(0, 2);
				switch(nRand)
				{
					case 0:
						SetState(JAWStateMachine.SMStates.ElumBrainlessShake);
						break;
						
					case 1:
						SetState(JAWStateMachine.SMStates.ElumBrainlessScratch);
						break;
				}
				m_eGamespeakSFX = GamespeakSFX.Fart;
				m_eExitState = ExitState.GoToFollow;
				break;					
		}
	}
	
	/// <summary>
	/// Checks Abe's words in a fixed priority (chant, hello, all-o-ya, follow me, wait, fart,
	/// laugh, whistles), and the first one heard wins. The matching voice line is set along the
	/// way.
	/// </summary>
	bool DisturbedBySound()
	{
		Abe cAbe = App.abe;
		
		// While any native with Abe nearby still has an unfinished password, Elum ignores every
		// word so he does not react to that exchange.
		for (int nNatives = 0; nNatives < MudokonNative.m_lstMudokonNatives.Count; ++nNatives)
		{
			if (MudokonNative.m_lstMudokonNatives[nNatives].m_abeNearby == true && MudokonNative.m_lstMudokonNatives[nNatives].PasswordComplete == false)
			{
				return false;
			}
		}

		if (EventHeard(Ear2.Word.AbeChant) == true)
		{
			m_sDisturbedEventData.m_cTarget = cAbe.transform;
			m_sDisturbedEventData.m_eWordSpoken = Ear2.Word.AbeChant;
	
			return true;
		}
		else if (EventHeard(Ear2.Word.AbeHello))
		{
			m_sDisturbedEventData.m_cTarget = cAbe.transform;
			m_sDisturbedEventData.m_eWordSpoken = Ear2.Word.AbeHello;
			m_eGamespeakSFX = GamespeakSFX.Happy;
			
			return true;
		}
		else if (EventHeard(Ear2.Word.AbeAllOYa))
		{
			m_sDisturbedEventData.m_cTarget = cAbe.transform;
			m_sDisturbedEventData.m_eWordSpoken = Ear2.Word.AbeAllOYa;
			m_eGamespeakSFX = GamespeakSFX.Happy;
			
			return true;
		}
		else if (EventHeard(Ear2.Word.AbeFollowMe))
		{
			m_sDisturbedEventData.m_cTarget = cAbe.transform;
			m_sDisturbedEventData.m_eWordSpoken = Ear2.Word.AbeFollowMe;
			m_eGamespeakSFX = GamespeakSFX.Happy;
			
			return true;
		}
		else if (EventHeard(Ear2.Word.AbeWait))
		{
			m_sDisturbedEventData.m_cTarget = cAbe.transform;
			m_sDisturbedEventData.m_eWordSpoken = Ear2.Word.AbeWait;
			m_eGamespeakSFX = GamespeakSFX.Sad;
			
			return true;
		}
		else if (EventHeard(Ear2.Word.AbeFart))
		{
			m_sDisturbedEventData.m_cTarget = cAbe.transform;
			m_sDisturbedEventData.m_eWordSpoken = Ear2.Word.AbeFart;
			m_eGamespeakSFX = GamespeakSFX.Fart;			
			
			return true;
		}
		else if (EventHeard(Ear2.Word.AbeLaugh))
		{
			m_sDisturbedEventData.m_cTarget = cAbe.transform;
			m_sDisturbedEventData.m_eWordSpoken = Ear2.Word.AbeLaugh;
			m_eGamespeakSFX = GamespeakSFX.Laugh;
			
			return true;
		}
		else if (EventHeard(Ear2.Word.AbeWhistle1))
		{
			m_sDisturbedEventData.m_cTarget = cAbe.transform;
			m_sDisturbedEventData.m_eWordSpoken = Ear2.Word.AbeWhistle1;
			m_eGamespeakSFX = GamespeakSFX.Whistle;
			
			return true;
		}	
		else if (EventHeard(Ear2.Word.AbeWhistle2))
		{
			m_sDisturbedEventData.m_cTarget = cAbe.transform;
			m_sDisturbedEventData.m_eWordSpoken = Ear2.Word.AbeWhistle2;
			m_eGamespeakSFX = GamespeakSFX.Whistle;
			
			return true;
		}	

		// Nothing heard, so the last word is cleared; GoToFollow's walk-off-edge check then no
		// longer sees an old AbeFollowMe.
		m_sDisturbedEventData.m_cTarget = null;
		m_sDisturbedEventData.m_eWordSpoken = Ear2.Word.None;
		
		return false;
	}
	
	/// <summary>
	/// Posts the sound event for m_eGamespeakSFX. None has no case, so it plays nothing.
	/// </summary>
	private void ElumGamespeak()
	{
		switch (m_eGamespeakSFX)
		{
			case GamespeakSFX.Happy:
				AkSoundEngine.PostEvent("Play_elum_voice_speak_happy", gameObject);	
				break;
			case GamespeakSFX.Sad:
				AkSoundEngine.PostEvent("Play_elum_voice_speak_sad", gameObject);	
				break;
			case GamespeakSFX.Fart:
				AkSoundEngine.PostEvent("Play_elum_voice_speak_fart", gameObject);	
				break;
			case GamespeakSFX.Laugh:
				AkSoundEngine.PostEvent("Play_elum_voice_speak_laugh", gameObject);	
				break;
			case GamespeakSFX.Whistle:
				AkSoundEngine.PostEvent("Play_elum_voice_speak_whistle", gameObject);	
				break;
			case GamespeakSFX.ScratchGrunt:
				AkSoundEngine.PostEvent("Play_elum_voice_scratch_grunt", gameObject);
				break;	
		}
	}
	
	/// <summary>
	/// A word counts only if Abe sent it. On screen Elum always hears it; off screen Abe must be
	/// inside the hearing box.
	/// </summary>
	bool EventHeard(Ear2.Word eWord)
	{
		Abe cAbe = App.getInstance().m_Abe;
		
		if (Ear2.GetInstance().CheckWord(eWord).cSender == cAbe.transform)
		{
			if (IsCharacterControllerOnScreen == false)
			{
				if (m_cHearingRange.Contains(cAbe.transform.position) == true)
				{
					return true;
				}
			}
			else
			{			
				return true;		
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Abe's height is flattened to Elum's, so only horizontal separation counts. Abe 1 unit away
	/// but 3 units higher still gives 1, within 1.5.
	/// </summary>
	bool StopFollowing(float fRange)
	{
		Abe cAbe = App.getInstance().m_Abe;
		Vector3 vecAbePosition = cAbe.transform.position;
		vecAbePosition.y = transform.position.y;
		
		if (Vector3.Distance(vecAbePosition, transform.position) <= fRange)
		{
			return true;
		}
		
		return false;
	}	
	
	/// <summary>
	/// Uses full 3D distance, unlike StopFollowing, so height difference counts toward the 6-unit
	/// start range.
	/// </summary>
	bool StartFollowing()
	{
		Abe cAbe = App.getInstance().m_Abe;
		
		if (Vector3.Distance(cAbe.transform.position, transform.position) >= m_fStartRange)
		{
			return true;
		}		
		
		return false;
	}
	
	bool FollowRun()
	{
		Abe cAbe = App.getInstance().m_Abe;
		
		if (Vector3.Distance(cAbe.transform.position, transform.position) >= m_fFollowRunRange)
		{
			return true;
		}		
		
		return false;
	}
	
	/// <summary>
	/// Requires DisturbedByHoney to have stored a spline controller first.
	/// </summary>
	bool WithinRangeOfHoney()
	{
		if (Mathf.Abs(this.SmartSplineController.m_position.DistanceFromStart - m_sDisturbedByHoneyInfo.cHoneySplineController.m_position.DistanceFromStart) <= m_fHoneyEatRange)
		{
			return true;
		}

		return false;
	}
	
	/// <summary>
	/// Elum cannot be mounted while honey holds his attention; GoToFollow makes him mountable
	/// again.
	/// </summary>
	void GoToHoney()
	{
		if (m_bMountable == true)
		{
			m_bMountable = false;
		}
		
		if(IsFacing(m_sDisturbedByHoneyInfo.cHoney.transform))
		{			
			if(WithinRangeOfHoney())
			{
				SetState(JAWStateMachine.SMStates.ElumUnmountedHoneyEat);				
			}
			else
			{
				SetState(JAWStateMachine.SMStates.ElumUnmountedHoneyWalk);				
			}
		}
		else
		{
			// Turns first and retries GoToHoney when the turn ends, so the walk always starts
			// facing the honey.
			SetState(JAWStateMachine.SMStates.ElumBrainlessTurn);
			m_eExitState = ExitState.GoToHoney;
		}
	}
	
	/// <summary>
	/// Central follow decision, reached from most states. Waiting wins first, then stopping when
	/// Abe has left Elum's elevator. Otherwise Elum turns to face Abe and picks idle, walk or run
	/// by range, edges, walls and floor difference.
	/// </summary>
	public void GoToFollow()
	{
		if (m_bMountable == false)
		{
			m_bMountable = true;
		}
		
		if(m_bWaiting)
		{
			SetState(JAWStateMachine.SMStates.ElumUnmountedFollowWait);
		}
		else if(App.abe.MovedOffOnElevator() && m_cLiftHitTransform != App.abe.m_cLiftHitTransform && SafeToStopMoving(0.1f))
		{
			SetState(JAWStateMachine.SMStates.ElumUnmountedFollowWait);
		}
		else
		{
			Abe cAbe = App.getInstance().m_Abe;
						 
			// If Abe is neither close nor ahead, Elum turns first and comes back here through the
			// exit state.
			if(cAbe.WithinRangeOfElum() || IsFacing(cAbe.transform))
			{
				if(OnSameLayer(cAbe.transform))
				{
					Character.TargetFloor eTargetFloor = TargetFloorDifference(cAbe);				
					
					// Abe on the same floor or above, and no descent already under way.
					if(m_bWalkingOffEdge == false && (eTargetFloor == TargetFloor.TARGET_FLOOR_SAME || eTargetFloor == TargetFloor.TARGET_FLOOR_ABOVE))
					{
						m_bWalkingOffEdge = false;
						
						bool bEdgeCheck = CheckForEdge(m_fFollowEdgeCheckRange);
						
						// Stays idle on an edge ahead, a wall toward Abe, or the range hysteresis.
						// Idle with Abe at 4 stays idle (start needs 6), while moving with Abe at
						// 4 keeps moving until he is within 1.5.
						if(bEdgeCheck || 
							(m_eState == Character.States.Idle && StartFollowing() == false) || 
							(m_eState == Character.States.Movement && StopFollowing(m_fFollowMeStopRange) == true) ||
							CheckForWall(cAbe.transform, 1.0f))
						{
							SetState(JAWStateMachine.SMStates.ElumUnmountedFollowIdle);
						}
						else
						{
							MoveTowardsAbe();
						}
					}
					else
					{					
						// Abe is lower: Elum keeps walking toward him only while at least 0.1
						// above Abe, and only if he is already descending or was told to follow.
						if(SmartSplineController.Position.y > cAbe.SmartSplineController.Position.y + 0.1f && (m_bWalkingOffEdge || m_sDisturbedEventData.m_eWordSpoken == Ear2.Word.AbeFollowMe))
						{
							m_bWalkingOffEdge = true;
							
							MoveTowardsAbe();
						}
						else
						{
							m_bWalkingOffEdge = false;
							
							SetState(JAWStateMachine.SMStates.ElumUnmountedFollowIdle);
						}
					}
				}
				else
				{
					m_bWalkingOffEdge = false;
					
					SetState(JAWStateMachine.SMStates.ElumUnmountedFollowIdle);
				}
			}
			else
			{
				m_bWalkingOffEdge = false;
				
				SetState(JAWStateMachine.SMStates.ElumBrainlessTurn);
				m_eExitState = ExitState.GoToFollow;								
			}
		}
	}
	
	/// <summary>
	/// Chooses run beyond m_fFollowRunRange (9) and walk otherwise.
	/// </summary>
	void MoveTowardsAbe()
	{
		if(FollowRun())
		{
			SetState(JAWStateMachine.SMStates.ElumUnmountedFollowRun);
		}
		else
		{
			SetState(JAWStateMachine.SMStates.ElumUnmountedFollowWalk);
		}
	}

	/// <summary>
	/// Starts heading for the elevator whenever a lift has been hit.
	/// </summary>
	bool CheckForElevator()
	{
		if(m_cLiftHitTransform != null)
		{
			GoToElevator();
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Centres on the elevator or rides it, turning first if needed and returning here through the
	/// exit state. bForceReinit swaps SetState for ReInitStateMachine so Update can interrupt any
	/// state.
	/// </summary>
	void GoToElevator(bool bForceReinit = false)
	{
		m_bMovingToElevator = true;

		// m_bMovingToElevator is already set at this point, even when a turn comes first, so
		// Update does not fire again mid-turn.
		if(IsFacingElevator(true) == true)
		{
			if(IsCentredOnElevator(true, 0.9f))
			{
				if(!bForceReinit)
				{
					SetState(JAWStateMachine.SMStates.ElumUnmountedElevatorRide);
				}
				else
				{
					ReInitStateMachine(JAWStateMachine.SMStates.ElumUnmountedElevatorRide);
				}
			}
			else
			{
				if(!bForceReinit)
				{
					SetState(JAWStateMachine.SMStates.ElumUnmountedElevatorCentre);
				}
				else
				{
					ReInitStateMachine(JAWStateMachine.SMStates.ElumUnmountedElevatorCentre);
				}
			}
		}
		else
		{
			if(!bForceReinit)
			{
				SetState(JAWStateMachine.SMStates.ElumBrainlessTurn);
			}
			else
			{
				ReInitStateMachine(JAWStateMachine.SMStates.ElumBrainlessTurn);
			}
			m_eExitState = ExitState.GoToElevator;								
		}
	}
	
	// Pass a MovementPreset and this function will set m_fMovementAnimator and m_fSpeedAnimator.
	void SetMovementPreset(MovementPreset eMovementPreset)
	{
		switch (eMovementPreset)
		{
			case MovementPreset.WalkSlow:	SetAnimatorMovementAndSpeed(m_fMovementMin, m_fSpeedMin);	break;
			case MovementPreset.Walk:		SetAnimatorMovementAndSpeed(m_fMovementMin, m_fSpeedMax);   break;
			case MovementPreset.Run:		SetAnimatorMovementAndSpeed(m_fMovementMax, m_fSpeedMax);   break;
		}
	}
	
	/// <summary>
	/// Finds the nearest StageEnterPosition marker on Elum's current spline and stores that spline
	/// and index. The found flag is not checked, so the index is whatever GetNearestMarkerIndex
	/// writes.
	/// </summary>
	void FindSummonMarker()
	{
		SplineMarkerSet cSplineMarkerSet = SmartSplineController.BezierSplineGO.transform.GetComponent<SplineMarkerSet>();

		int nMarkerIndex = -1;
		float fMarkerDistanceFromStart;

		bool bFoundMarkerIndex = cSplineMarkerSet.GetNearestMarkerIndex(SplineMarkerSet.Name.StageEnterPosition, this.SmartSplineController.m_position, out nMarkerIndex, out fMarkerDistanceFromStart);
	
		m_cStageEnterMarkerSpline = this.SmartSplineController.BezierSplineGO;
		m_nStageEnterMarkerIndex = nMarkerIndex;
	}

	/// <summary>
	/// Clears every flag before firing the new trigger, so only one flag is raised at a time. None
	/// just clears them all.
	/// </summary>
	void SetAnimatorFlag(AnimatorFlag eAnimatorFlag)
	{
		ClearAnimatorFlags();
		
		if (eAnimatorFlag != AnimatorFlag.None)
		{
			m_cAnimator.SetTrigger(eAnimatorFlag.ToString());
		}
	}
	
	void ClearAnimatorFlags()
	{
		for (int nAnimatorFlags = 0; nAnimatorFlags < m_astrAnimatorFlags.Length; ++nAnimatorFlags)
		{
			m_cAnimator.SetBool(m_astrAnimatorFlags[nAnimatorFlags], false);
		}						
	}
	
	/// <summary>
	/// Matches Elum's speed parameter to Abe's while Abe is moving, and uses 1 while Abe is idle.
	/// </summary>
	void SetFollowSpeed()
	{
		bool bAbeIdle = App.getInstance().m_Abe.Animator.GetBool("bIdle");
		float fAbeSpeed = App.getInstance().m_Abe.Animator.GetFloat("fSpeed");
		
		if (bAbeIdle == false)
		{
			fSpeedAnimator = App.getInstance().m_Abe.Animator.GetFloat("fSpeed");
		}
		else
		{
			fSpeedAnimator = 1;
		}
	}
	
	/// <summary>
	/// Hides this Elum and parks it in the empty state while Abe's riding rig stands in for it.
	/// </summary>
	public void Mounted()
	{
		SetState(JAWStateMachine.SMStates.ElumEmpty);
		hidden = true;
	}
	
	/// <summary>
	/// Reinit so the mount animation starts at once; the mount point is moved onto Abe's spline to
	/// line the two up.
	/// </summary>
	public void BeingMounted()
	{
		ReInitStateMachine(JAWStateMachine.SMStates.ElumMounted);
		
		m_cMountPointController.Attach(App.abe.SmartSplineController.BezierSplineGO);
	}
	
	/// <summary>
	/// Places Elum at the riding rig's Elum root with the rig's rotation, then re-reads facing and
	/// re-finds his spline so following works from the new spot.
	/// </summary>
	public void Dismounted()
	{
		hidden = false;
		Abe cAbe = App.getInstance().m_Abe;
		
		Teleport(cAbe.m_cAbeElum.m_cElumRoot, true);
		
		transform.rotation = cAbe.m_cAbeElum.transform.rotation;

		SmartSplineController.EvaluateDirection();
		SmartSplineController.Search();
	}
	
	/// <summary>
	/// Places Elum 1.5 units behind Abe and one unit to the side: the right vector is subtracted
	/// when Abe faces right and added otherwise. He is then grounded and restarted in follow idle.
	/// </summary>
	public void Respawn()
	{
		hidden = false;
		
		Vector3 vecRespawnPoint = App.abe.transform.position;
		vecRespawnPoint -= App.abe.transform.forward * 1.5f;
		if(App.abe.SmartSplineController.FacingRight)
		{
			vecRespawnPoint -= App.abe.transform.right;
		}
		else
		{
			vecRespawnPoint += App.abe.transform.right;
		}
		Teleport(vecRespawnPoint, App.abe.transform.rotation, true, true, true);
		
		SmartSplineController.EvaluateDirection();		
		Ground();
		
		ReInitStateMachine(JAWStateMachine.SMStates.ElumUnmountedFollowIdle);
	}

	public void TakeDamageInterface(TakeDamageMessage cTakeDamageMessage)
	{
		// A zero-damage message changes nothing, whatever its type.
		if (cTakeDamageMessage.DamageAmount == 0)
		{
			switch (cTakeDamageMessage.Type)
			{
				// If no damage passed then do nothing.

				case TakeDamageMessage.Types.Bees:
				return;
			}
		}
		else
		{
			// Health is reduced, and Kill runs once it reaches zero or below.
			m_nHealth -= cTakeDamageMessage.DamageAmount;						
			
			if (m_nHealth <= 0)
			{
				Kill(cTakeDamageMessage);
			}
		}
	}
	
	/// <summary>
	/// Builds a new snapshot each call, then lets the base class add its character fields to it.
	/// </summary>
	public override bool StoreState()
	{
		ObjectState = new ElumObjectState();

		ElumObjectState cElumState = ObjectState as ElumObjectState;
		
		cElumState.m_savedBrain = m_eBrain;
		cElumState.m_savedDisturbedByHoneyInfoState = Savable.SaveElumHoneyInfoState(m_sDisturbedByHoneyInfo);
		cElumState.m_savedDisturbedByBeesInfoState = Savable.SaveElumBeesInfoState(m_sDisturbedByBeesInfo);
		cElumState.m_savedHearingRangeState = Savable.SaveBoundsState(m_cHearingRange);
		cElumState.m_savedMountable = m_bMountable;
		cElumState.m_savedExitState = m_eExitState;
		cElumState.m_savedStepForwardTimerState = Savable.SaveTimerState(m_cStepForwardTimer);
		cElumState.m_savedReactedToAbeDeath = m_bReactedToAbeDeath;
		cElumState.m_savedDeathHowl = m_bDeathHowl;
		cElumState.m_savedGamespeakSFX = m_eGamespeakSFX;
		cElumState.m_savedDisturbedEventDataState = Savable.SaveElumDisturbedEventDataState(m_sDisturbedEventData);
		cElumState.m_savedHowLoopExit = m_bExitingHowlLoop;
		cElumState.m_savedAnimatorMovement = m_fMovementAnimator;
		cElumState.m_bSavedWaiting = m_bWaiting;
		cElumState.m_bSavedWalkingOffEdge = m_bWalkingOffEdge;
		cElumState.m_bSavedFollowingAbe = m_bFollowingAbe;
		cElumState.m_bSavedMovingToElevator = m_bMovingToElevator;
		cElumState.m_bSavedPlayingBeeAttackSound = m_playingBeeAttackSound;
		cElumState.m_bSavedStopImmediately = m_bStopImmediately;
		
		base.StoreState();
		
		return true;
	}

	/// <summary>
	/// A non-forced restore is skipped when the object resets on level load and was saved alive.
	/// </summary>
	public override void RestoreState(bool bForceRestore = false)
	{
		ElumObjectState cElumState = ObjectState as ElumObjectState;

		if (!bForceRestore && WillResetOnLevelLoad() && cElumState.m_savedHealth > 0)
		{
			return;
		}
		
		base.RestoreState(true);

        m_eBrain = cElumState.m_savedBrain;
		Savable.RestoreElumHoneyInfoState(cElumState.m_savedDisturbedByHoneyInfoState, ref m_sDisturbedByHoneyInfo);
		Savable.RestoreElumBeesInfoState(cElumState.m_savedDisturbedByBeesInfoState, ref m_sDisturbedByBeesInfo);
		Savable.RestoreBoundsState(cElumState.m_savedHearingRangeState, ref m_cHearingRange);
		
		// Checkpoint loads snap the animator to idle and restart follow idle, except while honey
		// has Elum's attention.
		if (App.getInstance().m_saveload.SaveGameType == SaveLoad.eSaveGameType.eCheckPoint && m_eBrain != ElumBrain.Honey)
		{
			Animator.CrossFade(m_nUnmountedIdleState, 0f, 0);
			Animator.Update(0f);	
			ReInitStateMachine(JAWStateMachine.SMStates.ElumUnmountedFollowIdle);
		}
		
		m_bMountable = cElumState.m_savedMountable;	
		m_eExitState = cElumState.m_savedExitState;		
		Savable.RestoreTimerState(cElumState.m_savedStepForwardTimerState, ref m_cStepForwardTimer);
		m_bReactedToAbeDeath = cElumState.m_savedReactedToAbeDeath;
		m_bDeathHowl = cElumState.m_savedDeathHowl;
		m_fMovementAnimator = cElumState.m_savedAnimatorMovement;
		m_eGamespeakSFX = cElumState.m_savedGamespeakSFX;
		m_bExitingHowlLoop = cElumState.m_savedHowLoopExit;
		Savable.RestoreElumDisturbedEventState(cElumState.m_savedDisturbedEventDataState, ref m_sDisturbedEventData);
		m_bWaiting = cElumState.m_bSavedWaiting;
		m_bWalkingOffEdge = cElumState.m_bSavedWalkingOffEdge;
		m_bFollowingAbe = cElumState.m_bSavedFollowingAbe;
		m_bMovingToElevator = cElumState.m_bSavedMovingToElevator;
		m_playingBeeAttackSound = cElumState.m_bSavedPlayingBeeAttackSound;
		m_bStopImmediately = cElumState.m_bSavedStopImmediately;
		
		// Restarts or stops the bee shake sound to match the restored flag, since the sound engine
		// does not keep it across a load.
		if(m_playingBeeAttackSound)
		{
			AkSoundEngine.PostEvent("Play_elum_shake", gameObject);
		}
		else
		{
			AkSoundEngine.PostEvent("Stop_elum_voice_shake_bees", gameObject);
		}
		
		if(m_bFollowingAbe)
		{
			SmartSplineController.Search();
		}
		
		// Pushes the restored movement value into the animator only for an Elum active in
		// gameplay.
		if (IsActiveInGameplay())
		{
			m_cAnimator.SetFloat("fMovement", m_fMovementAnimator);	
		}
	}
	
	public override bool UpdateState()
	{
		return StoreState();
	}
	
	/// <summary>
	/// Before Start the hearing box has zero extents, so the inspector extents are drawn around the
	/// object instead.
	/// </summary>
	void OnDrawGizmosSelected()
	{
		// Draw the sneaky stop range.
		Gizmos.color = Color.cyan;
		Gizmos.DrawWireSphere(gameObject.transform.position, m_fStopRange);
		
		// Draw the hearing extents.
		if (m_cHearingRange.extents == Vector3.zero)
		{
			Gizmos.color = Color.red;		
			Gizmos.DrawWireCube(gameObject.transform.position, m_vecHearingExtents * 2.0f);
		}
		else
		{
			Gizmos.color = Color.red;		
			Gizmos.DrawWireCube(m_cHearingRange.center, m_cHearingRange.size);	
		}
	}
	
	public override void StreamVolumeActive(bool active)
	{
	}

	/// <summary>
	/// Horizontal velocity is captured at the moment of falling, and animator root motion is
	/// switched off for the fall; the Exit callback switches it back on.
	/// </summary>
	private void BrainlessFallEnter()
	{
		m_eState = States.Fall;
		Animator.CrossFade(m_nFallState, 0.1f, 0);
		
		m_vecFallForwardVelocity = FallVelocity;
		
		ApplyAnimatorDelta = false;
	} 
	/// <summary>
	/// Switches to landing as soon as ground contact is reported.
	/// </summary>
	private void BrainlessFallExecute()
	{
		if(m_bOnGround)
		{
			SetState(JAWStateMachine.SMStates.ElumBrainlessLand);
		}
	}
	private void BrainlessFallExit()
	{
		ApplyAnimatorDelta = true;
	}
	
	/// <summary>
	/// Loops the howl while Abe keeps chanting, or after Abe's death.
	/// </summary>
	private void BrainlessHowlLoopEnter()
	{
		m_eState = States.Howl;
		SetAnimatorFlag(AnimatorFlag.tHowl);	
	}
	/// <summary>
	/// When the chant stops, the idle trigger is sent once. The else branch then waits for the idle
	/// animation before going back to following.
	/// </summary>
	private void BrainlessHowlLoopExecute()
	{		
		if (m_bExitingHowlLoop == false && m_bDeathHowl == false)
		{
			if (EventHeard(Ear2.Word.AbeChant) == false)
			{
				m_bExitingHowlLoop = true;
				SetAnimatorFlag(AnimatorFlag.tIdle);
			}
		}
		else
		if(m_cCurrentStateInfo.nameHash == m_nUnmountedIdleState && !m_cAnimator.IsInTransition(0))
		{			
			GoToFollow();
		}
	}
	/// <summary>
	/// Reset so the next howl checks the chant again.
	/// </summary>
	private void BrainlessHowlLoopExit()
	{
		m_bExitingHowlLoop = false;			
	}
	
	/// <summary>
	/// Landing also ends any deliberate walk off an edge.
	/// </summary>
	private void BrainlessLandEnter()
	{
		m_eState = States.Land;
		Animator.CrossFade(m_nLandState, 0.05f, 0);
		
		m_bWalkingOffEdge = false;
	}	
	/// <summary>
	/// Returns to following once the land clip has blended back to idle.
	/// </summary>
	private void BrainlessLandExecute()
	{
		if(!m_cAnimator.IsInTransition(0) && m_cCurrentStateInfo.nameHash == m_nUnmountedIdleState)
		{
			GoToFollow();
		}
	}	
	private void BrainlessLandExit()
	{
	}
	
	/// <summary>
	/// Raises the tNo bool and waits for it to read false again and for the animator to be back in
	/// idle before dispatching the exit state.
	/// </summary>
	private void BrainlessNoEnter()
	{
		m_eState = States.GamespeakNo;		
		m_cAnimator.SetBool("tNo", true);
	}
	private void BrainlessNoExecute()
	{
		if(m_cAnimator.GetBool("tNo") == false && m_cCurrentStateInfo.nameHash == m_nUnmountedIdleState && !m_cAnimator.IsInTransition(0))
		{
			ProcessExitState();
		}
	}
	private void BrainlessNoExit()
	{
	}
	
	/// <summary>
	/// Same pattern as BrainlessNo, using the tNoHowl bool.
	/// </summary>
	private void BrainlessNoHowlEnter()
	{
		m_eState = States.GamespeakNoHowl;
		m_cAnimator.SetBool("tNoHowl", true);
	}
	private void BrainlessNoHowlExecute()
	{
		if(m_cAnimator.GetBool("tNoHowl") == false && m_cCurrentStateInfo.nameHash == m_nUnmountedIdleState && !m_cAnimator.IsInTransition(0))
		{
			ProcessExitState();
		}
	}	
	private void BrainlessNoHowlExit()
	{
	}
	
	/// <summary>
	/// Scratch, shake, speak and turn share one pattern: trigger a clip in Enter, and in Execute
	/// wait for idle with no transition, then run a queued state first, else the exit state.
	/// </summary>
	private void BrainlessScratchEnter()
	{
		m_eState = States.Scratch;
		SetAnimatorFlag(AnimatorFlag.tScratch);
	}
	/// <summary>
	/// Queued states take priority over the exit state, which is how Wait and the AbeDead reaction
	/// chain after a speak.
	/// </summary>
	private void BrainlessScratchExecute()
	{
		if(m_cCurrentStateInfo.nameHash == m_nUnmountedIdleState && !m_cAnimator.IsInTransition(0))
		{
			if(StatesAreQueued)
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
	
	/// <summary>
	/// Bee outcome; its exit state brings control back to DoBeesOutcome.
	/// </summary>
	private void BrainlessShakeEnter()
	{
		m_eState = States.Shake;
		SetAnimatorFlag(AnimatorFlag.tShake);
	}
	private void BrainlessShakeExecute()
	{
		if(m_cCurrentStateInfo.nameHash == m_nUnmountedIdleState && !m_cAnimator.IsInTransition(0))
		{
			if(StatesAreQueued)
			{
				NextState();
			}
			else
			{
				ProcessExitState();
			}
		}
	}
	private void BrainlessShakeExit()
	{
	}
	
	/// <summary>
	/// Shared by gamespeak replies and the reaction to Abe's death.
	/// </summary>
	private void BrainlessSpeakEnter()
	{
		m_eState = States.Speak;
		SetAnimatorFlag(AnimatorFlag.tSpeak);
	}
	private void BrainlessSpeakExecute()
	{
		if(m_cCurrentStateInfo.nameHash == m_nUnmountedIdleState && !m_cAnimator.IsInTransition(0))
		{
			if(StatesAreQueued)
			{
				NextState();
			}
			else
			{
				ProcessExitState();
			}
		}		
	}
	private void BrainlessSpeakExit()
	{
	}

	/// <summary>
	/// The timer is stopped before restarting so a repeat step gets a full 2 seconds.
	/// </summary>
	private void BrainlessStepForwardEnter()
	{
		m_eState = States.Movement;
		SetAnimatorFlag(AnimatorFlag.tMovement);
		SetMovementPreset(MovementPreset.WalkSlow);		
		
		m_cStepForwardTimer.Stop(true);
		m_cStepForwardTimer.Start(2.0f);
	}
	private void BrainlessStepForwardExecute()
	{
		// Blend in and out of this state take slightly longer and is irrelevant to the exit condition
		if (m_cAnimator.IsInTransition(0))
		{
			return;
		}
		
		// Ends on timeout or when a wall or edge is ahead, so the step never walks Elum into
		// either.
		if(m_cStepForwardTimer.State == Timer.TimerState.Expired || CheckForWallOrEdgeDoingBeeOutcome())
		{
			if(StatesAreQueued)
			{
				NextState();
			}
			else
			{
				ProcessExitState();
			}			
		}
	}
	private void BrainlessStepForwardExit()
	{		
	}

	/// <summary>
	/// RotatingOffSpline stays true for the whole turn and is cleared in the Exit callback.
	/// </summary>
	private void BrainlessTurnEnter()
	{
		m_eState = States.Turn;
		SetAnimatorFlag(AnimatorFlag.tTurn);
		
		SmartSplineController.RotatingOffSpline = true;
	}
	private void BrainlessTurnExecute()
	{
		if(m_cCurrentStateInfo.nameHash == m_nUnmountedIdleState && !m_cAnimator.IsInTransition(0))
		{
			if(StatesAreQueued)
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

	private void BrainlessYesEnter()
	{
		m_eState = States.GamespeakYes;
		m_cAnimator.SetBool("tYes", true);
	}
	private void BrainlessYesExecute()
	{
		if(m_cAnimator.GetBool("tYes") == false && m_cCurrentStateInfo.nameHash == m_nUnmountedIdleState && !m_cAnimator.IsInTransition(0))
		{
			ProcessExitState();
		}
	}
	private void BrainlessYesExit()
	{
	}
	
	/// <summary>
	/// Setting the brain to Death stops Update's elevator checks. Gibs spawn at the centre point
	/// and Elum is deactivated; without a gibs prefab it reports a character error. The splatter
	/// sound plays either way.
	/// </summary>
	private void DeathGibEnter()
	{
		m_eBrain = ElumBrain.Death;
		m_eState = States.DeathExplosion;
		SetAnimatorFlag(AnimatorFlag.None);
				
		if (m_cGibs != null)
		{
			Instantiate(m_cGibs, CentrePoint, Quaternion.identity);
			
			Active = false;
		}
		else
		{
			characterError();
		}
		AkSoundEngine.PostEvent("Play_Body_Death_Splatter_1", gameObject);		
	}
	private void DeathGibExecute()
	{
	}			
	private void DeathGibExit()
	{
	}	

	/// <summary>
	/// Placeholder while Abe rides; it keeps m_bFollowingAbe true until the state is left.
	/// </summary>
	private void EmptyEnter()
	{
		m_bFollowingAbe = true;
	}
	private void EmptyExecute()
	{
	}
	private void EmptyExit()
	{
		m_bFollowingAbe = false;
	}
	
	/// <summary>
	/// Walks in toward the nearest stage-enter marker at Walk speed.
	/// </summary>
	private void EnterSceneEnter()
	{		
		m_eBrain = ElumBrain.Enter;
		m_eState = States.Walk;
		SetAnimatorFlag(AnimatorFlag.tMovement);
		FindSummonMarker();
		SetMovementPreset(MovementPreset.Walk);
	}
	/// <summary>
	/// Honey interrupts the walk-in. Otherwise following begins once Abe is close on the same layer
	/// and floor, or once the marker is reached.
	/// </summary>
	private void EnterSceneExecute()
	{
		if(DisturbedByHoney())
		{
			GoToHoney();
		}
		else
		{
			Abe cAbe = App.getInstance().m_Abe;
			
			if(OnSameLayer(cAbe.transform) && TargetOnSameFloor(cAbe) && StopFollowing(m_fStopRange))
			{			
				GoToFollow();
			}		
			else if(AtStageEnterMarkerPosition())
			{			
				GoToFollow();		
			}
		}
	}
	private void EnterSceneExit()
	{
	}
	
	/// <summary>
	/// Zero-length crossfade so the mount pose matches the side at once.
	/// </summary>
	private void MountedEnter()
	{
		m_eState = States.Mount;
		
		if (FacingRight)
		{
			Animator.CrossFade(m_nMountRightState, 0f, 0);
		}
		else
		{
			Animator.CrossFade(m_nMountLeftState, 0f, 0);
		}
	}
	private void MountedExecute()
	{
	}	
	private void MountedExit()
	{
	}
	
	private void UnmountEnter()
	{
		m_eState = Character.States.Idle;
		
		// The dismount side follows the riding rig's facing.
		if(App.abe.m_cAbeElum.FacingRight)
		{
			SetAnimatorFlag(AnimatorFlag.tDismountRight);
		}
		else
		{
			SetAnimatorFlag(AnimatorFlag.tDismountLeft);
		}
	}
	/// <summary>
	/// Keeps this animator at the rig's normalized time each frame so both dismount clips stay in
	/// step. The null check covers only that one line.
	/// </summary>
	private void UnmountExecute()
	{ 
		if(App.abe.m_cAbeElum != null)
		Animator.ForceStateNormalizedTime(App.abe.m_cAbeElum.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime);
		
		if(m_cCurrentStateInfo.nameHash == m_nUnmountedIdleState && !m_cAnimator.IsInTransition(0))
		{
			GoToFollow();
		}
	}
	private void UnmountExit()
	{
	}
	
	/// <summary>
	/// End state after Abe dies: idle, and Execute never leaves it.
	/// </summary>
	private void AbeDeadEnter()
	{
		m_eState = States.Idle;
		SetAnimatorFlag(AnimatorFlag.tIdle);		
	}
	private void AbeDeadExecute()
	{
	}
	private void AbeDeadExit()
	{
	}
	
	/// <summary>
	/// Walks toward the elevator centre at full speed; GoToElevator switches to riding once
	/// centred.
	/// </summary>
	private void ElevatorCentreEnter()
	{
		m_eBrain = ElumBrain.Unmounted;
		m_eState = States.Movement;
		fSpeedAnimator = 1.0f;
		SetAnimatorFlag(AnimatorFlag.tMovement);
		
		m_bFollowingAbe = true;
		m_bMovingToElevator = true;
	}
	private void ElevatorCentreExecute()
	{
		// SafeToStopMoving(0) here is stricter than the 0.1 GoToFollow uses, and a stop now snaps
		// to idle with no blend.
		if(App.abe.MovedOffOnElevator() && m_cLiftHitTransform != App.abe.m_cLiftHitTransform && SafeToStopMoving(0.0f))
		{
			m_bStopImmediately = true;
			
			SetState(JAWStateMachine.SMStates.ElumUnmountedFollowWait);
		}
		else if(!App.abe.WaitingOnElevator() && m_cLiftHitTransform == null)
		{
			GoToFollow();
		}
		else
		{
			if (FollowRun())
			{
				BlendToRun();
			}
			else
			{
				BlendFromRun();
			}
			
			// Re-evaluated every frame, so centring moves straight to riding as soon as
			// IsCentredOnElevator passes.
			GoToElevator();
		}
	}
	private void ElevatorCentreExit()
	{
		m_bMovingToElevator = false;
		
		m_bFollowingAbe = false;
	}
	
	private void ElevatorRideEnter()
	{
		m_eBrain = ElumBrain.Unmounted;
		m_eState = States.Idle;
		SetAnimatorFlag(AnimatorFlag.tIdle);
		
		m_bFollowingAbe = true;
		m_bMovingToElevator = true;
		
		// Elum is placed no more than 0.75 from the elevator centre. At a distance of 2.0 he moves
		// 1.25 along the spline, with the sign from facing so he does not pivot on the spot, then
		// reattaches to his spline.
		if(m_cElevator != null)
		{
			Elevator cElevator = m_cElevator.GetComponent<Elevator>();
			
			float fDistanceToElevator = Vector3.Distance(transform.position, new Vector3(cElevator.CentrePoint.x, transform.position.y, cElevator.CentrePoint.z));
			
			if (fDistanceToElevator >= 0.75f)
			{			
				float fDistanceToMove = fDistanceToElevator - 0.75f;
				
				bool bFacingElevatorCentre = IsFacing(cElevator.CentrePoint);
				
				Vector3 vecPointAlongSpline = Vector3.zero;
				
				// This is done so that Elum doesn't instantly pivot when he's being controlled by Brainless Elum.
				if(bFacingElevatorCentre && FacingRight || !bFacingElevatorCentre && !FacingRight)
				{
					vecPointAlongSpline = SmartSplineController.CalculatePointAlongSpline(fDistanceToMove);
				}
				else
				{
					vecPointAlongSpline = SmartSplineController.CalculatePointAlongSpline(-fDistanceToMove);
				}
				
				vecPointAlongSpline.y = transform.position.y;
				transform.position = vecPointAlongSpline;
				
				SmartSplineController.Attach(SmartSplineController.BezierSplineGO, false, true);
			}					
		}		
	}
	/// <summary>
	/// Honey is checked only once Abe is off the elevator. Abe leaving sends Elum back to
	/// following.
	/// </summary>
	private void ElevatorRideExecute()
	{
		if(!App.abe.RidingElevator() && DisturbedByHoney())
		{
			GoToHoney();
		}
		else if(App.abe.LeftElevator())
		{
			GoToFollow();
		}
	}
	private void ElevatorRideExit()
	{
		m_bMovingToElevator = false;
		
		m_bFollowingAbe = false;
	}

	/// <summary>
	/// Crossfades straight to idle instead of using a trigger, clearing all flags first.
	/// </summary>
	private void FollowIdleEnter()
	{
		m_eBrain = ElumBrain.Unmounted;
		m_eState = States.Idle;		
		ClearAnimatorFlags();
		m_cAnimator.CrossFade(m_nUnmountedIdleState, 0.1f, 0);
		
		m_bFollowingAbe = true;
	}
	/// <summary>
	/// Priority shared with the walk and run states: honey, bees, Abe waiting on an elevator on
	/// this floor, heard words, then the normal follow decision.
	/// </summary>
	private void FollowIdleExecute()
	{
		if(DisturbedByHoney())
		{
			GoToHoney();
		}
		else if(DisturbedByBees())
		{
			DoBeesOutcome();
		}
		else if(App.abe.WaitingOnElevator() && PlayerOnSameFloor())
		{
			GoToElevator();
		}
		else if(DisturbedBySound())
		{
			DoDisturbedBySoundOutcome();
		}
		else
		{
			GoToFollow();
		}
	}
	private void FollowIdleExit()
	{
		m_bFollowingAbe = false;
	}
	
	private void FollowRunEnter()
	{
		m_eBrain = ElumBrain.Unmounted;
		m_eState = States.Movement;
		SetAnimatorFlag(AnimatorFlag.tMovement);
		fSpeedAnimator = 1.0f;		
		
		m_bFollowingAbe = true;
	}
	private void FollowRunExecute()
	{
		// A suspicious noise is posted every frame while running; the walk and honey-walk states
		// do the same.
		EventEar.GetInstance().PostEvent(EventEar.Event.SuspiciousNoise, transform);
	
		if(DisturbedByHoney())
		{
			GoToHoney();
		}
		else if(DisturbedByBees())
		{
			DoBeesOutcome();
		}
		else if(App.abe.WaitingOnElevator() && PlayerOnSameFloor())
		{
			GoToElevator();
		}
		else if(DisturbedBySound())
		{
			DoDisturbedBySoundOutcome();
		}
		else
		{
			// Blends toward run before GoToFollow decides whether running continues.
			BlendToRun(1.0f);
			
			GoToFollow();
		}
	}
	private void FollowRunExit()
	{
		m_bFollowingAbe = false;
	}
	
	/// <summary>
	/// m_bStopImmediately is consumed here, and m_bWaiting is raised so GoToFollow keeps returning
	/// to this state until AbeFollowMe is heard.
	/// </summary>
	private void FollowWaitEnter()
	{
		m_eBrain = ElumBrain.Unmounted;
		m_eState = States.Idle;
		
		if(!m_bStopImmediately)
		{
			SetAnimatorFlag(AnimatorFlag.tIdle);
		}
		else
		{
			ClearAnimatorFlags();
			Animator.CrossFade(m_nUnmountedIdleState, 0.0f, 0);
		}
		m_bStopImmediately = false;
		
		m_bWaiting = true;
	}
	/// <summary>
	/// Never calls GoToFollow itself; it leaves only for honey, bees, a turn that requeues the
	/// wait, or a heard word. The elevator is not checked here.
	/// </summary>
	private void FollowWaitExecute()
	{
		if(DisturbedByHoney())
		{
			GoToHoney();
		}
		else if(DisturbedByBees())
		{
			DoBeesOutcome();
		}
		else if(!IsFacing(App.getInstance().m_Abe.transform))
		{
			// Queueing the wait again brings Elum back to this state after the turn instead of
			// running the exit state.
			SetState(JAWStateMachine.SMStates.ElumBrainlessTurn);
			EnqueueState(JAWStateMachine.SMStates.ElumUnmountedFollowWait);
		}
		else if(DisturbedBySound())
		{
			DoDisturbedBySoundOutcome();
		}
	}	
	private void FollowWaitExit()
	{
	}
	
	private void FollowWalkEnter()
	{
		m_eBrain = ElumBrain.Unmounted;
		m_eState = States.Movement;
		SetAnimatorFlag(AnimatorFlag.tMovement);
		fSpeedAnimator = 1.0f;
		
		m_bFollowingAbe = true;
	}
	private void FollowWalkExecute()
	{
		EventEar.GetInstance().PostEvent(EventEar.Event.SuspiciousNoise, transform);
		
		if(DisturbedByHoney())
		{
			GoToHoney();
		}
		else if(DisturbedByBees())
		{
			DoBeesOutcome();
		}
		else if(App.abe.WaitingOnElevator() && PlayerOnSameFloor())
		{
			GoToElevator();
		}
		else if(DisturbedBySound())
		{
			DoDisturbedBySoundOutcome();
		}
		else
		{
			// Blends down from run while walking, then lets GoToFollow choose the next state.
			BlendFromRun();
			
			GoToFollow();
		}
	}	
	private void FollowWalkExit()
	{
		m_bFollowingAbe = false;
	}
	
	/// <summary>
	/// Same as walk, but speed comes from the fixed Walk preset instead of 1.
	/// </summary>
	private void FollowWalkCloseEnter()
	{
		m_eBrain = ElumBrain.Unmounted;
		m_eState = States.Movement;		
		SetAnimatorFlag(AnimatorFlag.tMovement);
		SetMovementPreset(MovementPreset.Walk);
		
		m_bFollowingAbe = true;
	}
	private void FollowWalkCloseExecute()
	{
		EventEar.GetInstance().PostEvent(EventEar.Event.SuspiciousNoise, transform);
		
		if(DisturbedByHoney())
		{
			GoToHoney();
		}
		else if(DisturbedByBees())
		{
			DoBeesOutcome();
		}
		else if(App.abe.WaitingOnElevator() && PlayerOnSameFloor())
		{
			GoToElevator();
		}
		else if(DisturbedBySound())
		{
			DoDisturbedBySoundOutcome();
		}
		else
		{
			BlendFromRun();
			
			GoToFollow();
		}
	}
	private void FollowWalkCloseExit()
	{
		m_bFollowingAbe = false;
	}
	
	/// <summary>
	/// While eating, only bees interrupt; any other exit comes from elsewhere.
	/// </summary>
	private void HoneyEatEnter()
	{
		m_eBrain = ElumBrain.Honey;
		m_eState = States.Eat;
		SetAnimatorFlag(AnimatorFlag.tEat);
		SetMovementPreset(MovementPreset.Walk);		
	}
	private void HoneyEatExecute()
	{
		if(DisturbedByBees())
		{
			DoBeesOutcome();
		}		
	}
	private void HoneyEatExit()
	{
	}
	
	private void HoneyWalkEnter()
	{		
		AkSoundEngine.PostEvent("Play_elum_voice_see_honey", gameObject);
		
		m_eBrain = ElumBrain.Honey;
		m_eState = States.Movement;
		SetAnimatorFlag(AnimatorFlag.tMovement);
		SetMovementPreset(MovementPreset.Walk);
	}
	/// <summary>
	/// Bees are checked before the eat range, so an attack stops the walk even when the honey is
	/// within reach.
	/// </summary>
	private void HoneyWalkExecute()
	{
		EventEar.GetInstance().PostEvent(EventEar.Event.SuspiciousNoise, transform);
		
		if(DisturbedByBees())
		{
			DoBeesOutcome();
		}		
		else if(WithinRangeOfHoney())
		{
			SetState(JAWStateMachine.SMStates.ElumUnmountedHoneyEat);
		}
	}
	private void HoneyWalkExit()
	{		
	}

}
