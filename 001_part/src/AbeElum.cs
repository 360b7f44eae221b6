/*
 * Runs the combined Abe-riding-Elum character as a table-driven state machine. Awake links
 * animator state hashes and enum states to Enter/Execute/Exit handler triples, then starts in a
 * mount state chosen from Elum's facing. Each Enter sets m_eState and fires one animator trigger
 * through SetAnimatorFlag. Each Execute polls input and the animator's current state to pick the
 * next state, and the Exit handlers restore shared switches such as GravityEnabled,
 * ApplyAnimatorDelta, spline bound search and the motion-target flag. Update forces a fall when
 * ground is lost and fades both bodies' shadow luminance, damage is routed to death states through
 * TakeDamageInterface, and the nested AbeElumObjectState carries this class's fields through save
 * and load.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Implements AIMessageDamage through TakeDamageInterface. The character ends when a dismount clip
/// is 62 percent played: AbeDismounted then calls Abe's DismountElum and destroys this GameObject.
/// </summary>
public class AbeElum : ControllableCharacter, AIMessageDamage
{
	/// <summary>
	/// Layer index passed to every IsInTransition and CrossFade call in this class, so all
	/// transition checks look at this one layer.
	/// </summary>
	private const int COMMON_ANIMATOR_LAYER = 0;

	// =============================================================================
	// ENUMS
	// =============================================================================
	private enum AnimatorFlag : int
	{
		/// <summary>
		/// Every member after None is used verbatim, through ToString, as an Animator parameter
		/// name, so renaming a member breaks its link to the controller. None only clears the flags
		/// and sets nothing.
		/// </summary>
		None = 0,
		tIdle,
		tMovement,
		tTurn,
		tSkidStop,
		tSkidTurn,
		tSkidStart,
		tHop,
		tLeap,
		tHopFall,
		tLeapFall,
		tFall,
		tLand,
		tDismountLeft,
		tDismountRight,
		tDeathShotLeft,
		tDeathShotRight,
		tDeathShotRunning,
		tHello,
		tFart,
		tWhistle1,
		tWhistle2,
		tChant,
		tFromSidewaysDoor,
		tHitWall,
		tZapLeft,
		tZapRight,
		tTeeter,

		/// <summary>
		/// Count sentinel, not a parameter. None is 0 and tIdle to tTeeter are 1 to 27, so this
		/// member is 28, and NumItems - 1 gives the 27 names stored in m_astrAnimatorFlags.
		/// </summary>
		NumItems
	}

		// =============================================================================
		// STATE INFO
		// =============================================================================
	public class AbeElumObjectState : ControllableCharacter.ControllableCharacterObjectState
	{
		/// <summary>
		/// Snapshot of the AbeElum-specific fields. StoreState fills it and RestoreState reads it,
		/// while the base class part carries shared character data such as health.
		/// </summary>
		private const int nVersion = 0;

		/// <summary>
		/// The door is held as a Savable reference id rather than an object reference; m_savedAnim
		/// mirrors bSidewaysDoorAnimationPlayed.
		/// </summary>
		public int m_savedSidewaysDoor;
		public bool m_savedAnim;

		/// <summary>
		/// Savable transform id of the elevator chosen during Dismount.
		/// </summary>
		public int m_nSavedDismountToElevator;

		public float m_savedAnimatorMovement;

		public float m_savedLastAbeShadowLuminance;
		public float m_savedAbeShadowLuminance;

		public float m_savedLastElumShadowLuminance;
		public float m_savedElumShadowLuminance;

		public bool m_savedAbeHidden;

		public float m_fSavedActualLeapDisplacement;
		public float m_fSavedActualHopDisplacement;

		/// <summary>
		/// Nullable: null means no gamespeak command was read.
		/// </summary>
		public Character.States? m_eSavedGamespeakAction;

		/// <summary>
		/// Only the presence of the chant effect is saved, and RestoreState builds a new effect
		/// when this is true.
		/// </summary>
		public bool m_bSavedHasChantParticles;

		public AbeElumObjectState()
			: base()
		{
		}

		/// <summary>
		/// Copy constructor used by Clone. base(state) copies the inherited fields, so any field
		/// added to this class must also be copied here and added to IO.
		/// </summary>
		public AbeElumObjectState(AbeElumObjectState state)
			: base(state)
		{
			m_savedSidewaysDoor = state.m_savedSidewaysDoor;
			m_savedAnim = state.m_savedAnim;

			m_nSavedDismountToElevator = state.m_nSavedDismountToElevator;

			m_savedAnimatorMovement = state.m_savedAnimatorMovement;

			m_savedLastAbeShadowLuminance = state.m_savedLastAbeShadowLuminance;
			m_savedAbeShadowLuminance = state.m_savedAbeShadowLuminance;

			m_savedLastElumShadowLuminance = state.m_savedLastElumShadowLuminance;
			m_savedElumShadowLuminance = state.m_savedElumShadowLuminance;

			m_savedAbeHidden = state.m_savedAbeHidden;

			m_fSavedActualHopDisplacement = state.m_fSavedActualHopDisplacement;
			m_fSavedActualLeapDisplacement = state.m_fSavedActualLeapDisplacement;

			m_eSavedGamespeakAction = state.m_eSavedGamespeakAction;

			m_bSavedHasChantParticles = state.m_bSavedHasChantParticles;
		}

		public override ScriptedObjectState Clone()
		{
			return new AbeElumObjectState(this);
		}

		/// <summary>
		/// The sequence of ref calls is the stream layout: a version int, these fields in this
		/// order, then the base fields. Reordering or inserting a field shifts every value after it
		/// for data written with the old order.
		/// </summary>
		public override void IO()
		{
			int nVersion = 0;
			IOStream.IO(ref nVersion);

			IOStream.IO(ref m_savedSidewaysDoor);
			IOStream.IO(ref m_savedAnim);

			IOStream.IO(ref m_nSavedDismountToElevator);

			IOStream.IO(ref m_savedAnimatorMovement);

			IOStream.IO(ref m_savedLastAbeShadowLuminance);
			IOStream.IO(ref m_savedAbeShadowLuminance);

			IOStream.IO(ref m_savedLastElumShadowLuminance);
			IOStream.IO(ref m_savedElumShadowLuminance);

			IOStream.IO(ref m_savedAbeHidden);

			IOStream.IO(ref m_fSavedActualLeapDisplacement);
			IOStream.IO(ref m_fSavedActualHopDisplacement);

			IOStream.IO(ref m_eSavedGamespeakAction);

			IOStream.IO(ref m_bSavedHasChantParticles);

			base.IO();
		}
		
		/// <summary>
		/// Identifies this state type to SaveLoad.
		/// </summary>
		public override SaveLoad.ClassID GetClassID()
		{
			return SaveLoad.ClassID.AbeElumObjectState;
		}
	}
	
	// =============================================================================
	// CONSTANTS
	// =============================================================================
	private const float m_fMovementMin = 0.0f;
	/// <summary>
	/// Scale of fMovementAnimator: 0 is walk and 1 is full run, and values up to the overdrive
	/// value of 2 are reached only while running. JumpingDownGap and MovementExecute branch on
	/// whether the value is below 1.
	/// </summary>
	private const float m_fMovementMax = 1.0f;
	private const float m_fMovementOverdrive = 2.0f;
	/// <summary>
	/// Range of fSpeedAnimator; LeapExecute pins it to the maximum when it chains a leap.
	/// </summary>
	private const float m_fSpeedMin = 0.0f;
	private const float m_fSpeedMax = 1.0f;

	/// <summary>
	/// Distances the airborne clips cover unscaled. The Enter handlers divide the wanted distance
	/// by them to get m_fJAWTMScale, so a 5.0 hop over 4.7 gives about 1.06.
	/// </summary>
	private const float m_fAnimatedLeapDisplacement = 5.7f;
	private const float m_fAnimatedLeapFallDisplacement = 5.7f;
	private const float m_fAnimatedHopDisplacement = 4.7f;
	private const float m_fAnimatedHopFallDisplacement = 3.7f;

	// =============================================================================
	// STATE STRINGS
	// =============================================================================

	// Common
	private static readonly int m_nMountLeftState = Animator.StringToHash("Base Layer.Mount Left");
	/// <summary>
	/// Hashes of full "Layer.State" paths, compared against m_cCurrentStateInfo.nameHash and used
	/// for CrossFade. They must match the controller's layer and state names exactly: Base Layer
	/// holds the ground states, Airborne the jumps and falls, and Death the shot idles.
	/// </summary>
	private static readonly int m_nMountRightState = Animator.StringToHash("Base Layer.Mount Right");
	private static readonly int m_nDismountLeftState = Animator.StringToHash("Base Layer.Dismount Left");
	private static readonly int m_nDismountRightState = Animator.StringToHash("Base Layer.Dismount Right");
	private static readonly int m_nIdleState = Animator.StringToHash("Base Layer.Idle");
	private static readonly int m_nMovementState = Animator.StringToHash("Base Layer.Movement");
	private static readonly int m_nTurnState = Animator.StringToHash("Base Layer.Turn");
	private static readonly int m_nTeeterState = Animator.StringToHash("Base Layer.Teeter");
	private static readonly int m_nSkidStartState = Animator.StringToHash("Base Layer.Skid Start");
	private static readonly int m_nSkidStopState = Animator.StringToHash("Base Layer.Skid Stop");
	private static readonly int m_nSkidTurnState = Animator.StringToHash("Base Layer.Skid Turn");
	
	private static readonly int m_nHopState = Animator.StringToHash("Airborne.Hop");
	private static readonly int m_nHopWalkState = Animator.StringToHash("Airborne.Hop Walk");
	private static readonly int m_nLeapState = Animator.StringToHash("Airborne.Leap");
	private static readonly int m_nHopFallState = Animator.StringToHash("Airborne.Hop Fall");
	private static readonly int m_nLeapFallState = Animator.StringToHash("Airborne.Leap Fall");
	private static readonly int m_nFallState = Animator.StringToHash("Airborne.Fall");
	private static readonly int m_nLandState = Animator.StringToHash("Airborne.Land");
	
	private static readonly int m_nDeathShotIdleLeftState = Animator.StringToHash("Death.Shot Left Idle");
	private static readonly int m_nDeathShotIdleRightState = Animator.StringToHash("Death.Shot Right Idle");

	// =============================================================================
	// ABE ELUM MEMBERS
	// =============================================================================
	private string[] m_astrAnimatorFlags = new string[(int)AnimatorFlag.NumItems - 1];

	/// <summary>
	/// Wanted horizontal distances for a walking hop, a run leap and an overdrive leap;
	/// JumpingDownGap passes the hop value to CalculateJumpPositions.
	/// </summary>
	public float m_fDesiredOverDriveDisplacement = 9.0f;
	public float m_fDesiredLeapDisplacement = 7.0f;
	public float m_fDesiredHopDisplacement = 5.0f;

	/// <summary>
	/// Distances the current hop or leap must actually cover. JumpingDownGap sets them, they are
	/// saved with the state, and the Enter handlers turn them into m_fJAWTMScale.
	/// </summary>
	private float m_fActualLeapDisplacement = 7.0f;
	private float m_fActualHopDisplacement = 5.0f;

	/// <summary>
	/// Running total of spline distance covered while leaping or running. Update resets it to 0 on
	/// any frame spent in another state.
	/// </summary>
	private float m_fDontGetMadGetElumDistance;

	public Transform m_cAbeRoot;
	public Transform m_cElumRoot;

	public ChantBirdRingContoller m_cBirdRing;

	/// <summary>
	/// Set by FromSidewaysDoorSetState and cleared in FromSidewaysDoorExit.
	/// bSidewaysDoorAnimationPlayed is true from FromSidewaysDoorEnter until the first frame with a
	/// settled camera fires the exit animation.
	/// </summary>
	private SidewaysDoor m_sidewaysDoor;
	private EntryPoint.IdName m_entry;
	private bool bSidewaysDoorAnimationPlayed = false;

	/// <summary>
	/// The Last value is the one most recently written to the material; Update compares against it
	/// so that SetFloat runs only when the faded value changes. The Initial value is the level's
	/// luminance, which is the fade target outside shadow.
	/// </summary>
	private float m_fLastAbeShadowLuminance = 1.0f;
	protected float m_fAbeShadowLuminance = 1.0f;
	private float m_fInitialAbeShadowLuminance;

	private float m_fLastElumShadowLuminance = 1.0f;
	protected float m_fElumShadowLuminance = 1.0f;
	private float m_fInitialElumShadowLuminance;

	public Renderer m_cAbeRenderer;
	public Renderer m_cElumRenderer;

	/// <summary>
	/// All of Abe's renderers, switched together by HideAbe and ShowAbe; m_bAbeHidden records which
	/// of the two was applied last.
	/// </summary>
	public List<Renderer> m_lstAbeRenderers;

	public GameObject m_cAbeRagdoll;
	public Transform m_cAbeTransform;

	/// <summary>
	/// Instance created by RagdollAbe; OnDestroy and RestoreState destroy it.
	/// </summary>
	private GameObject m_cSpawnedAbeRagdoll;
	public bool m_bAbeHidden;

	/// <summary>
	/// Live chant effect, or null when there is none. DestroyChantParticles detaches it and fades
	/// it out rather than destroying it at once.
	/// </summary>
	private GameObject m_cChantParticles;
	public Vector3 m_vecChantParticleOffset;

	/// <summary>
	/// Gamespeak command read in IdleExecute; null when none was pressed.
	/// </summary>
	private Character.States? m_eGamespeakAction;

	/// <summary>
	/// Volume in which GamespeakChantEnter gathers the Sligs that can be possessed.
	/// </summary>
	public OOBB m_cPossessionRange;

	/// <summary>
	/// Elevator chosen when Interact starts a dismount while m_cElevator is set.
	/// </summary>
	public Transform m_cDismountToElevator;

	private SkinnedMeshRenderer[] m_acAbeSkinnedMeshRenderers;

	/// <summary>
	/// Cosmetic hat object. Awake switches it on when the settings flag the alternate skin, and
	/// Start tints it like Abe's body.
	/// </summary>
	public GameObject m_cScrubHat;
	// =============================================================================
	// UNITY FUNCTIONS
	// =============================================================================
	public override void Awake()
	{
		// Collects every AnimatorFlag name except None and NumItems, in declaration order, so that
		// ClearAnimatorFlags can reset each parameter by name. The loop fills exactly
		// m_astrAnimatorFlags.Length slots.
		int nIndex = 0;
		foreach (string strEnum in Enum.GetNames(typeof(AnimatorFlag)))
		{
			if (strEnum != AnimatorFlag.None.ToString() && strEnum != AnimatorFlag.NumItems.ToString())
			{
				m_astrAnimatorFlags[nIndex] = strEnum;
				++nIndex;
			}
		}

		//Apply scar texture 
		m_acAbeSkinnedMeshRenderers = m_cAbeRoot.GetComponentsInChildren<SkinnedMeshRenderer>();
		App.abe.ChangeScarTexture(m_acAbeSkinnedMeshRenderers, false);
		if(GlobalSettings.getSettingsData().m_bUsingPreorderDLCSkin)
			m_cScrubHat.SetActive(true);

		base.Awake();

		// Maps animator state hashes to state machine states for the ground and airborne states
		// only. Death, gamespeak, possession, zap, hit-wall and door states have no entry here.
		Dictionary<int, JAWStateMachine.SMStates> dictStateHashes = new Dictionary<int, JAWStateMachine.SMStates>()
		{
			{ m_nMountLeftState,			JAWStateMachine.SMStates.AbeElumMountLeft },
			{ m_nMountRightState,			JAWStateMachine.SMStates.AbeElumMountRight },
			{ m_nDismountLeftState,			JAWStateMachine.SMStates.AbeElumDismountLeft },
			{ m_nDismountRightState,		JAWStateMachine.SMStates.AbeElumDismountRight },
			{ m_nSkidStartState,			JAWStateMachine.SMStates.AbeElumSkidStart },
			{ m_nSkidStopState,				JAWStateMachine.SMStates.AbeElumSkidStop },
			{ m_nSkidTurnState,				JAWStateMachine.SMStates.AbeElumSkidTurn },
			{ m_nIdleState,					JAWStateMachine.SMStates.AbeElumIdle },
			{ m_nMovementState,				JAWStateMachine.SMStates.AbeElumMovement },
			{ m_nFallState,					JAWStateMachine.SMStates.AbeElumFall },
			{ m_nHopFallState,				JAWStateMachine.SMStates.AbeElumHopFall },
			{ m_nHopState,					JAWStateMachine.SMStates.AbeElumHop },
			{ m_nLeapFallState,				JAWStateMachine.SMStates.AbeElumLeapFall },
			{ m_nLeapState,					JAWStateMachine.SMStates.AbeElumLeap },
			{ m_nLandState,					JAWStateMachine.SMStates.AbeElumLand },
			{ m_nTurnState,					JAWStateMachine.SMStates.AbeElumTurn },
			{ m_nTeeterState,				JAWStateMachine.SMStates.AbeElumTeeter }
		};
		m_dictStateHashes = dictStateHashes;

		// Binds each state machine state to its Enter, Execute and Exit handlers in this class,
		// with MyStateMachineComparer as the key comparer.
		Dictionary<JAWStateMachine.SMStates, JAWState> dictStateData = new Dictionary<JAWStateMachine.SMStates, JAWState>(MyStateMachineComparer.Instance)
		{
			{ JAWStateMachine.SMStates.AbeElumMountLeft,		new JAWState(MountLeftEnter,		MountLeftExecute,		MountLeftExit) },
			{ JAWStateMachine.SMStates.AbeElumMountRight,		new JAWState(MountRightEnter,		MountRightExecute,		MountRightExit) },
			{ JAWStateMachine.SMStates.AbeElumDismountLeft,		new JAWState(DismountLeftEnter,		DismountLeftExecute,	DismountLeftExit) },
			{ JAWStateMachine.SMStates.AbeElumDismountRight,	new JAWState(DismountRightEnter,	DismountRightExecute,	DismountRightExit) },
			{ JAWStateMachine.SMStates.AbeElumIdle,	new JAWState(IdleEnter,	IdleExecute,	IdleExit) },
			{ JAWStateMachine.SMStates.AbeElumTurn,	new JAWState(TurnEnter,	TurnExecute,	TurnExit) },
			{ JAWStateMachine.SMStates.AbeElumMovement,	new JAWState(MovementEnter,	MovementExecute,	MovementExit) },
			{ JAWStateMachine.SMStates.AbeElumSkidStop,	new JAWState(SkidStopEnter,	SkidStopExecute,	SkidStopExit) },
			{ JAWStateMachine.SMStates.AbeElumSkidTurn,	new JAWState(SkidTurnEnter,	SkidTurnExecute,	SkidTurnExit) },
			{ JAWStateMachine.SMStates.AbeElumSkidStart,	new JAWState(SkidStartEnter,	SkidStartExecute,	SkidStartExit) },
			{ JAWStateMachine.SMStates.AbeElumHop,	new JAWState(HopEnter,	HopExecute,	HopExit) },
			{ JAWStateMachine.SMStates.AbeElumLeap,	new JAWState(LeapEnter,	LeapExecute,	LeapExit) },
			{ JAWStateMachine.SMStates.AbeElumHopFall,	new JAWState(HopFallEnter,	HopFallExecute,	HopFallExit) },
			{ JAWStateMachine.SMStates.AbeElumLeapFall,	new JAWState(LeapFallEnter,	LeapFallExecute,	LeapFallExit) },
			{ JAWStateMachine.SMStates.AbeElumFall,	new JAWState(FallEnter,	FallExecute,	FallExit) },
			{ JAWStateMachine.SMStates.AbeElumLand,	new JAWState(LandEnter,	LandExecute,	LandExit) },
			{ JAWStateMachine.SMStates.AbeElumDeathExplosion,	new JAWState(DeathExplosionEnter,	DeathExplosionExecute,	DeathExplosionExit) },
			{ JAWStateMachine.SMStates.AbeElumDeathShotLeft,	new JAWState(DeathShotLeftEnter,	DeathShotLeftExecute,	DeathShotLeftExit) },
			{ JAWStateMachine.SMStates.AbeElumDeathShotRight,	new JAWState(DeathShotRightEnter,	DeathShotRightExecute,	DeathShotRightExit) },
			{ JAWStateMachine.SMStates.AbeElumDeathShotIdle,	new JAWState(DeathShotIdleEnter,	DeathShotIdleExecute,	DeathShotIdleExit) },
			{ JAWStateMachine.SMStates.AbeElumDeathShotRunning,	new JAWState(DeathShotRunningEnter,	DeathShotRunningExecute,	DeathShotRunningExit) },
			{ JAWStateMachine.SMStates.AbeElumFromSidewaysDoor,	new JAWState(FromSidewaysDoorEnter,	FromSidewaysDoorExecute,	FromSidewaysDoorExit) },
			{ JAWStateMachine.SMStates.AbeElumHitWall,	new JAWState(HitWallEnter,	HitWallExecute,	HitWallExit) },
			{ JAWStateMachine.SMStates.AbeElumGamespeakHello,	new JAWState(GamespeakHelloEnter,	GamespeakHelloExecute,	GamespeakHelloExit) },
			{ JAWStateMachine.SMStates.AbeElumGamespeakFart,	new JAWState(GamespeakFartEnter,	GamespeakFartExecute,	GamespeakFartExit) },
			{ JAWStateMachine.SMStates.AbeElumGamespeakWhistle1,	new JAWState(GamespeakWhistle1Enter,	GamespeakWhistle1Execute,	GamespeakWhistle1Exit) },
			{ JAWStateMachine.SMStates.AbeElumGamespeakWhistle2,	new JAWState(GamespeakWhistle2Enter,	GamespeakWhistle2Execute,	GamespeakWhistle2Exit) },
			{ JAWStateMachine.SMStates.AbeElumGamespeakFollowMe,	new JAWState(GamespeakFollowMeEnter,	GamespeakFollowMeExecute,	GamespeakFollowMeExit) },
			{ JAWStateMachine.SMStates.AbeElumGamespeakWait,	new JAWState(GamespeakWaitEnter,	GamespeakWaitExecute,	GamespeakWaitExit) },
			{ JAWStateMachine.SMStates.AbeElumGamespeakLaugh,	new JAWState(GamespeakLaughEnter,	GamespeakLaughExecute,	GamespeakLaughExit) },
			{ JAWStateMachine.SMStates.AbeElumGamespeakAllOYa,	new JAWState(GamespeakAllOYaEnter,	GamespeakAllOYaExecute,	GamespeakAllOYaExit) },
			{ JAWStateMachine.SMStates.AbeElumGamespeakChant,	new JAWState(GamespeakChantEnter,	GamespeakChantExecute,	GamespeakChantExit) },
			{ JAWStateMachine.SMStates.AbeElumPossession,	new JAWState(PossessionEnter,	PossessionExecute,	PossessionExit) },
			{ JAWStateMachine.SMStates.AbeElumPostPossession,	new JAWState(PostPossessionEnter,	PostPossessionExecute,	PostPossessionExit) },
			{ JAWStateMachine.SMStates.AbeElumZap,	new JAWState(ZapEnter,	ZapExecute,	ZapExit) },
			{ JAWStateMachine.SMStates.AbeElumTeeter,	new JAWState(TeeterEnter,	TeeterExecute,	TeeterExit) }
		};

		// The starting mount state follows Elum's current facing, so the mount animation plays
		// toward the side Elum faces.
		Abe cAbe = App.getInstance().m_Abe;

		if (cAbe.m_cElum.FacingRight)
		{
			Init(dictStateData, JAWStateMachine.SMStates.AbeElumMountRight, Character.Types.AbeElum, 0.08f, true);
		}
		else
		{
			Init(dictStateData, JAWStateMachine.SMStates.AbeElumMountLeft, Character.Types.AbeElum, 0.08f, true);
		}

		// Carries Abe's spirit ring, and any ring transfer in progress, over to this combined
		// character.
		if (cAbe.hasSpiritRing)
		{
			CreateSpiritRing();
		}

		if (cAbe.m_cSpiritRingTransfer != null)
		{
			cAbe.TransferSpiritRingTransfer(this);
		}
	}

	public override void Start()
	{
		// Snaps the character to the ground before base.Start.
		Ground();

		base.Start();

		// Initial Shadow Train
		m_fInitialAbeShadowLuminance = m_fAbeShadowLuminance = LevelSettings.getInstance().m_AbeLuminance;
		// The current and the initial luminance both start at the level's value. Later the initial
		// value is the target that Update fades back to outside shadow.
		m_cAbeRenderer.material.SetFloat("_fShadowLuminance", m_fAbeShadowLuminance);

		m_fInitialElumShadowLuminance = m_fElumShadowLuminance = LevelSettings.getInstance().m_ElumLuminance;
		m_cElumRenderer.material.SetFloat("_fShadowLuminance", m_fElumShadowLuminance);


		// The luminance is passed only to a hat whose shader has this name; other shaders are left
		// untouched.
		if (m_cScrubHat != null)
			if (m_cScrubHat.renderer != null)
				if (m_cScrubHat.renderer.material.shader.name == "BumpSpecProbed")
					m_cScrubHat.renderer.material.SetFloat("_fShadowLuminance", m_fAbeShadowLuminance);
	}
	
	public override void Update()
	{
		// Dont Get Mad, Get Elum Trophy
		if (m_eState == States.Leap || (m_eState == States.Movement && m_bRunning))
		{
			// The absolute value is used, so moving left also adds distance. Because any other
			// state resets the total, only an unbroken run or leap chain builds it up.
			m_fDontGetMadGetElumDistance += Mathf.Abs(SmartSplineController.m_fDeltaDistance);
		}
		else
		{
			m_fDontGetMadGetElumDistance = 0.0f;
		}

		// The check runs every frame with the current total, including frames where it was just
		// reset to 0.
		App.getInstance().CheckDontGetMadGetElumTrophy(m_fDontGetMadGetElumDistance);

		// Forces the Fall state whenever ground is lost, except in Fall, in the sideways-door exit
		// and in HitWall. Dead characters are skipped so their death states are not replaced.
		if (!Dead && !m_bOnGround &&
			m_eState != States.Fall &&
			m_eState != States.ExitSidewaysDoor &&
			m_eState != States.HitWall)
		{
			ReInitStateMachine(JAWStateMachine.SMStates.AbeElumFall);
		}

		base.Update();

		// The blob shadow is hidden while Elum is still in the Mount state.
		if (App.abe.m_cElum && App.abe.m_cElum.State == Character.States.Mount)
			m_oBlobShadowGO.SetActive(false);

		// Lerp with t = deltaTime * 4 gives a frame-rate-dependent fade. At 60 fps t is about
		// 0.067, so each frame closes about 6.7 percent of the gap to 0 in shadow, or to the
		// initial level value outside it. Lerp clamps t, so a frame of 0.25 s or longer jumps
		// straight to the target.
		float fAbeDest = InShadow ? 0.0f : m_fInitialAbeShadowLuminance;
		m_fAbeShadowLuminance = Mathf.Lerp(m_fAbeShadowLuminance, fAbeDest, Time.deltaTime * 4.0f);
		// The material is written only when the value changes.
		if (m_fAbeShadowLuminance != m_fLastAbeShadowLuminance)
		{
			m_cAbeRenderer.material.SetFloat("_fShadowLuminance", m_fAbeShadowLuminance);
			m_fLastAbeShadowLuminance = m_fAbeShadowLuminance;
		}

		float fElumDest = InShadow ? 0.0f : m_fInitialElumShadowLuminance;
		m_fElumShadowLuminance = Mathf.Lerp(m_fElumShadowLuminance, fElumDest, Time.deltaTime * 4.0f);
		if (m_fElumShadowLuminance != m_fLastElumShadowLuminance)
		{
			m_cElumRenderer.material.SetFloat("_fShadowLuminance", m_fElumShadowLuminance);
			m_fLastElumShadowLuminance = m_fElumShadowLuminance;
		}

		DoBeeAndBatControl("OverRide3.Bee Attack", "Play_vox_abe_bee_attack", "Stop_vox_abe_bee_attack");
		UpdateSpiritRing();

		if (App.musicsystem != null)
		{
			App.musicsystem.PostMusicEvent(MusicSystem.eMusicEvent.Elum, transform);
		}
	}

	/// <summary>
	/// Spawns a ragdoll at most once and only after death. The character is deactivated only if
	/// base.SpawnRagdoll actually produced an instance.
	/// </summary>
	protected override void SpawnRagdoll()
	{
		if (Dead)
		{
			if (m_instantiatedRagdoll == null)
			{
				base.SpawnRagdoll();

				if (m_instantiatedRagdoll != null)
				{
					Active = false;
				}
			}
		}
	}

	// =============================================================================
	// UTILITY FUNCTIONS
	// =============================================================================
	private void ClearAnimatorFlags()
	{
		// Resets every parameter named in m_astrAnimatorFlags so that at most one can be pending
		// at a time.
		for (int nIndex = 0; nIndex < m_astrAnimatorFlags.Length; ++nIndex)
		{
			m_cAnimator.SetBool(m_astrAnimatorFlags[nIndex], false);
		}
	}

	/// <summary>
	/// Always clears first, so calling it with None cancels any pending trigger, and any other
	/// value leaves exactly one trigger set. The parameter name is the enum member's name.
	/// </summary>
	private void SetAnimatorFlag(AnimatorFlag eAnimatorFlag)
	{
		ClearAnimatorFlags();

		if (eAnimatorFlag != AnimatorFlag.None)
		{
			m_cAnimator.SetTrigger(eAnimatorFlag.ToString());
		}
	}

	private void DoBulletImpact(Transform cSender)
	{
		// The additive hit plays only in states listed in m_dictUpperBodyStateMask. Facing the
		// sender picks the front-shot clip, otherwise the back-shot clip.
		if (m_dictUpperBodyStateMask.ContainsKey(State))
		{
			string strState;

			if (IsFacing(cSender))
			{
				strState = "Body Additive.Upper Body Shot Front";
			}
			else
			{
				strState = "Body Additive.Upper Body Shot Back";
			}

			m_cUpperBodyControl.BodyAdditive(strState, true);
		}
	}

	/// <summary>
	/// Shared end-of-chant cleanup used by PostPossession, the chant state and Die. It fades the
	/// effect, stops the chant loop sound, restores the voice volume and ends the bird ring.
	/// </summary>
	private void StoppedChanting()
	{
		DestroyChantParticles();
		AkSoundEngine.PostEvent("Stop_Abe_Chant_Loop", gameObject);
		AkSoundEngine.PostEvent("Reset_Voice_Volume_abe_chant", gameObject);
		m_cBirdRing.EndRing();
	}

	/// <summary>
	/// Pressing Interact while an elevator is set stores that elevator as the dismount target. Abe
	/// and Elum are switched to their own dismount states first, then this object plays the
	/// dismount matching its facing, and DismountExecute later destroys it.
	/// </summary>
	private void Dismount()
	{
		if (InputManager.Interact() && m_cElevator != null)
		{
			m_cDismountToElevator = m_cElevator;
		}

		// rammed, simplified as there is just one form of transition
		App.abe.SetState(JAWStateMachine.SMStates.AbeDismount, false, false);
		App.abe.m_cElum.SetState(JAWStateMachine.SMStates.ElumUnmount, false, false);

		if (FacingRight)
		{
			SetState(JAWStateMachine.SMStates.AbeElumDismountRight, false, false);
		}
		else
		{
			SetState(JAWStateMachine.SMStates.AbeElumDismountLeft, false, false);
		}
	}

	/// <summary>
	/// Only a Slig possession ending leads to PostPossession. ChimeBell, SecurityOrb and every
	/// other type clear the target and store the wait time, but leave the current state as it is.
	/// </summary>
	public void PossessionEnded(float fWaitTime, PossessionTargetType eType)
	{
		m_cPossessedTarget = null;
		m_fPostPossessionWaitTime = fWaitTime;

		switch (eType)
		{
			case PossessionTargetType.Slig:
				{
					SetState(JAWStateMachine.SMStates.AbeElumPostPossession, false, false);
					break;
				}
			case PossessionTargetType.ChimeBell:
				break;
			case PossessionTargetType.SecurityOrb:
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Detaching the effect makes it stop following the character, and lets it outlive the
	/// character if the character is destroyed while it fades.
	/// </summary>
	private void DestroyChantParticles()
	{
		if (m_cChantParticles != null)
		{
			m_cChantParticles.GetComponent<ParticleSystemFadeAndDestroy>().FadeOut(); // as opposed to direct destroy
			m_cChantParticles.transform.parent = null;
			m_cChantParticles = null;
		}
	}

	/// <summary>
	/// The ring is given the health value after healing, not the amount healed.
	/// </summary>
	public override void Heal(int nHealAmount)
	{
		base.Heal(nHealAmount);

		m_cBirdRing.AddBird(m_nHealth);
	}

	// =============================================================================
	// ANIMATION FUNCTIONS
	// =============================================================================
	private void Jump()
	{
		// The bool result of JumpingDownGap is not used here.
		JumpingDownGap();
	}

	/// <summary>
	/// Picks the kind of jump. A running character always leaps. Otherwise, jump positions are
	/// computed for the hop distance, and CheckSameFloorLevel decides between a level hop, which
	/// returns true, and a hop that drops into HopFall.
	/// </summary>
	private bool JumpingDownGap()
	{
		if (m_bRunning)
		{
			m_bJumpFallCheck = false;

			float fAbePlayerLeapDistance;
			if (fMovementAnimator < m_fMovementMax)
			{
				fAbePlayerLeapDistance = Mathf.Lerp(m_fDesiredHopDisplacement, m_fDesiredLeapDisplacement, fMovementAnimator);
			}
			else
			{
				fAbePlayerLeapDistance = Mathf.Lerp(m_fDesiredLeapDisplacement, m_fDesiredOverDriveDisplacement, fMovementAnimator - m_fMovementMax);
			}

			ReInitStateMachine(JAWStateMachine.SMStates.AbeElumLeap);
		}
		else
		{
			CalculateJumpPositions(m_fDesiredHopDisplacement);

			// For a level hop, the actual distance is the straight line from the current position
			// to the match target. For example, a target 4.2 units ahead gives 4.2, which HopEnter
			// divides by 4.7 for a motion scale of about 0.89.
			if (CheckSameFloorLevel(JAWStateMachine.SMStates.AbeElumHop, JAWStateMachine.SMStates.AbeElumHopFall, JAWStateMachine.SMStates.AbeElumHop))
			{
				// allow hop code to be used in other features which can track to the calculated
				// Also, this fixes issue caused by using fFallDistance which leads to 0 if
				// within the SSC, as such attributing to 0 inputs
				m_fActualHopDisplacement = (MatchTargetRootPosition - transform.position).magnitude;
				return true;
			}
			else
			{
				SetState(JAWStateMachine.SMStates.AbeElumHopFall, false, false);
				// For a drop, the distance is the absolute sum of jump distance and adjustment:
				// -4.5 and 0.3 give 4.2. HopFallEnter divides that by 3.7, giving about 1.14.
				m_fActualHopDisplacement = Mathf.Abs(fJumpDistance + fJumpAdjustment);
				ReInitStateMachine(JAWStateMachine.SMStates.AbeElumHopFall);
			}
		}
		return false;
	}

	/// <summary>
	/// Every path that would settle into Idle goes through here, so an edge check can choose Teeter
	/// instead.
	/// </summary>
	private void GoToIdle()
	{
		// hacky way of avoiding the need for nested states.
		if (CanTeeter())
		{
			SetState(JAWStateMachine.SMStates.AbeElumTeeter, false, false);
		}
		else
		{
			SetState(JAWStateMachine.SMStates.AbeElumIdle, false, false);
		}
	}

	/// <summary>
	/// Ends the combined character: Abe's DismountElum is called and then this GameObject is
	/// destroyed.
	/// </summary>
	private void AbeDismounted()
	{
		App.getInstance().m_Abe.DismountElum();

		Destroy(gameObject);
	}
	
	/// <summary>
	/// Voice events exist only for the five spoken commands. Fart, the whistles and the chant reach
	/// default and post nothing here.
	/// </summary>
	private void AbeElumGamespeak()
	{
		switch (m_eState)
		{
			case States.GamespeakHello:
				AkSoundEngine.PostEvent("Play_vox_abe_greet", gameObject);
				break;
			case States.GamespeakFollowMe:
				AkSoundEngine.PostEvent("Play_vox_abe_follow_me", gameObject);
				break;
			case States.GamespeakAllOYa:
				AkSoundEngine.PostEvent("Play_vox_abe_greet_many", gameObject);
				break;
			case States.GamespeakWait:
				AkSoundEngine.PostEvent("Play_vox_abe_wait", gameObject);
				break;
			case States.GamespeakLaugh:
				AkSoundEngine.PostEvent("Play_vox_abe_laugh", gameObject);
				break;
			default:
				break;
		}
	}

	private void Speak()
	{
		EventEar.GetInstance().PostEvent(EventEar.Event.Speaking, transform);
	}
	
	/// <summary>
	/// Replaces the animated Abe with a physics ragdoll at Abe's position and copies bone
	/// transforms from m_cGenericRagdollMask. It schedules a respawn with 4.0, longer than the 3.0
	/// used by the shot and explosion deaths.
	/// </summary>
	private void RagdollAbe()
	{
		HideAbe();
		m_cSpawnedAbeRagdoll = Instantiate(m_cAbeRagdoll) as GameObject;
		m_cSpawnedAbeRagdoll.transform.position = m_cAbeTransform.position;
		CharacterRagdoll cRagdoll = m_cSpawnedAbeRagdoll.GetComponent<CharacterRagdoll>();
		cRagdoll.setBoneTransforms(m_cGenericRagdollMask);
		
		App.getInstance().Respawn(4.0f);
	}

	private void HideAbe()
	{
		m_bAbeHidden = true;
		for (int i = 0; i < m_lstAbeRenderers.Count; ++i)
		{
			m_lstAbeRenderers[i].enabled = false;
		}
	}

	private void ShowAbe()
	{
		m_bAbeHidden = false;
		for (int i = 0; i < m_lstAbeRenderers.Count; ++i)
		{
			m_lstAbeRenderers[i].enabled = true;
		}
	}

	/// <summary>
	/// Death-plane falls skip the death music trigger. Chanting and the spirit ring are torn down
	/// before the type-specific death. Shot, Fall and Bees share the shot animations: the running
	/// one is used first, otherwise the side matching the facing.
	/// </summary>
	private void Die(TakeDamageMessage cTakeDamageMessage)
	{
		if (cTakeDamageMessage.Type != TakeDamageMessage.Types.DeathPlane)
		{
			App.musicsystem.PostMusicTrigger("trigger_death");
		}

		StoppedChanting();
		DestroySpiritRing();

		switch (cTakeDamageMessage.Type)
		{
			case TakeDamageMessage.Types.Explosion:
				ReInitStateMachine(JAWStateMachine.SMStates.AbeElumDeathExplosion);
				break;
			case TakeDamageMessage.Types.Shot:
			case TakeDamageMessage.Types.Fall:
			case TakeDamageMessage.Types.Bees:
				if (m_bRunning)
				{
					ReInitStateMachine(JAWStateMachine.SMStates.AbeElumDeathShotRunning);
				}
				else if (FacingRight)
				{
					ReInitStateMachine(JAWStateMachine.SMStates.AbeElumDeathShotRight);
				}
				else
				{
					ReInitStateMachine(JAWStateMachine.SMStates.AbeElumDeathShotLeft);
				}
				break;
			case TakeDamageMessage.Types.DeathPlane:
				AkSoundEngine.PostEvent("Play_vox_abe_fall_scream", gameObject);
				AkSoundEngine.PostEvent("Play_elum_voice_die_falling", gameObject);
				// A death-plane death changes no state; the character is only flagged to
				// deactivate once off screen.
				m_bDeactivateWhenOffScreen = true;
				break;
			case TakeDamageMessage.Types.FallingMeat:
				ToRagdoll();
				break;
			default:
				break;
		}
	}


	// =============================================================================
	// INTERFACE FUNCTIONS
	// =============================================================================
	public void TakeDamageInterface(TakeDamageMessage cTakeDamageMessage)
	{
		// Dead characters ignore further damage. With zero damage only Zap has an effect, and
		// every other zero-damage type is ignored.
		if (!Dead)
		{
			if (cTakeDamageMessage.DamageAmount == 0)
			{
                switch (cTakeDamageMessage.Type)
                {
                    default:
                        break;

                    case TakeDamageMessage.Types.Zap:
                        {
							ReInitStateMachine(JAWStateMachine.SMStates.AbeElumZap);
							DoChatSuppressorZapVibration();

							break;
						}
				}
			}
			else
			{
				// God mode skips health loss and death, but a Shot still plays its hit reaction
				// and blood below.
				if (!GameSettings.getInstance().GodMode)
				{
					// If the character is not Dead after the subtraction, a Fall hit still ends
					// the fall by going to Land; a fatal hit goes to Die instead.
					m_nHealth -= cTakeDamageMessage.DamageAmount;

					DoDamageVibration(cTakeDamageMessage.Type);

					if (Dead)
					{
						Die(cTakeDamageMessage);
					}
					else
					{
						switch (cTakeDamageMessage.Type)
						{
							case TakeDamageMessage.Types.Fall:
								SetState(JAWStateMachine.SMStates.AbeElumLand, false, false);
								break;
							default:
								break;
						}
					}
				}

				switch (cTakeDamageMessage.Type)
				{
					case TakeDamageMessage.Types.Shot:
						DoBulletImpact(cTakeDamageMessage.Sender);
						GenerateBloodSplatter(cTakeDamageMessage.Sender);
						break;
					default:
						break;
				}
			}
		}
	}

	/// <summary>
	/// The chant effect may no longer be a child of this object, so it and the spawned ragdoll are
	/// destroyed explicitly.
	/// </summary>
	public override void OnDestroy()
	{
		if (m_cSpawnedAbeRagdoll != null)
		{
			Destroy(m_cSpawnedAbeRagdoll);
		}

		if (m_cChantParticles != null)
		{
			Destroy(m_cChantParticles.gameObject);
		}

		base.OnDestroy();
	}

	/// <summary>
	/// Vibrates only for the player-controlled instance, and only while it is running.
	/// </summary>
	public void DoAbeElumPlayerRunVibration()
	{
		if (this == App.Player && m_bRunning)
			App.DeviceVibration.StartVibrationEvent(DeviceVibration.VibrationEvents.ElumRun);
	}

	public void DoAbeElumPlayerLandVibration()
	{
		if (this == App.Player)
			App.DeviceVibration.StartVibrationEvent(DeviceVibration.VibrationEvents.ElumLands);
	}
	

	/// <summary>
	/// Builds a new state object on every call. Door and elevator are recorded as Savable ids and
	/// the chant effect only as a flag, then the base class adds its fields to the same
	/// ObjectState.
	/// </summary>
	public override bool StoreState()
	{
		ObjectState = new AbeElumObjectState();

		AbeElumObjectState state = ObjectState as AbeElumObjectState;
		state.m_savedSidewaysDoor = Savable.GetSidewaysDoorReference(m_sidewaysDoor);
		state.m_savedAnim = bSidewaysDoorAnimationPlayed;

		state.m_nSavedDismountToElevator = Savable.GetTransformReference(m_cDismountToElevator);

		state.m_savedAnimatorMovement = m_fMovementAnimator;

		state.m_savedLastAbeShadowLuminance = m_fLastAbeShadowLuminance;
		state.m_savedAbeShadowLuminance = m_fAbeShadowLuminance;

		state.m_savedLastElumShadowLuminance = m_fLastElumShadowLuminance;
		state.m_savedElumShadowLuminance = m_fElumShadowLuminance;

		state.m_savedAbeHidden = m_bAbeHidden;

		state.m_fSavedActualHopDisplacement = m_fActualHopDisplacement;
		state.m_fSavedActualLeapDisplacement = m_fActualLeapDisplacement;

		state.m_eSavedGamespeakAction = m_eGamespeakAction;

		state.m_bSavedHasChantParticles = m_cChantParticles != null;

		base.StoreState();

		return true;
	}
	
	public override void RestoreState(bool bForceRestore = false)
	{
		AbeElumObjectState state = ObjectState as AbeElumObjectState;
		// A living character that resets on level load keeps its live state unless the restore is
		// forced. The base restore is then always forced, so this check is made only here.
		if (false == bForceRestore && WillResetOnLevelLoad() && state.m_savedHealth > 0)
		{
			return;
		}

		base.RestoreState(true);
		
		m_sidewaysDoor = Savable.GetSidewaysDoor(state.m_savedSidewaysDoor);
		bSidewaysDoorAnimationPlayed = state.m_savedAnim;
		m_cDismountToElevator = Savable.GetTransform(state.m_nSavedDismountToElevator);
		m_fMovementAnimator = state.m_savedAnimatorMovement;

		// Animator calls run only when the character is active in gameplay: pending triggers are
		// cleared and the movement blend is restored.
		if (IsActiveInGameplay())
		{
			ClearAnimatorFlags();
			m_cAnimator.SetFloat("fMovement", m_fMovementAnimator);
		}

		m_fLastAbeShadowLuminance = state.m_savedLastAbeShadowLuminance;
		m_fAbeShadowLuminance = state.m_savedAbeShadowLuminance;

		m_fLastElumShadowLuminance = state.m_savedLastElumShadowLuminance;
		m_fElumShadowLuminance = state.m_savedElumShadowLuminance;

		m_bAbeHidden = state.m_savedAbeHidden;

		m_fActualHopDisplacement = state.m_fSavedActualHopDisplacement;
		m_fActualLeapDisplacement = state.m_fSavedActualLeapDisplacement;

		m_eGamespeakAction = state.m_eSavedGamespeakAction;
		
		// Renderer visibility is reapplied from the saved flag rather than left as it was.
		if (m_bAbeHidden)
		{
			HideAbe();
		}
		else
		{
			ShowAbe();
		}
		
		// Any ragdoll spawned before the restore is destroyed.
		if (m_cSpawnedAbeRagdoll != null)
		{
			Destroy(m_cSpawnedAbeRagdoll);
		}

		// The effect is created again if the saved state had one and none exists now; otherwise
		// any live effect is destroyed.
		if (state.m_bSavedHasChantParticles)
		{
			if (m_cChantParticles == null)
			{
				m_cChantParticles = Instantiate(App.abe.m_cChantParticlePrefab,
					transform.position + m_vecChantEffectPosition, Quaternion.identity) as GameObject;
			}
		}
		else if (m_cChantParticles != null)
		{
			Destroy(m_cChantParticles.gameObject);
		}	
	}

	// =============================================================================
	// IObjectStateStore FUNCTIONS
	// =============================================================================
	public override bool UpdateState()
	{
		// Refreshing the stored state is done as a full StoreState.
		return StoreState();
	}
	
	public override void StreamVolumeActive(bool active)
	{
	}

	// =============================================================================
	// STATE FUNCTIONS
	// =============================================================================
	private void SetFallVelocity(States state)
	{
		// Seeds the fall velocity from the state being left. The horizontal part goes to
		// m_vecFallForwardVelocity with y dropped, and the vertical part goes to
		// m_fInitialVelocity. Movement gives forward speed 4 × (fMovementAnimator + 1) when the
		// blend is positive, so 0.5 gives 6, and 4 × fSpeedAnimator otherwise. Leap gives 4 ×
		// fMovementAnimator with -6 down. HopFall and LeapFall give 8 forward and -0.5 down. Any
		// other state falls from rest.
		Vector3 vecInitialVelocity = Vector3.zero;
		switch (state)
		{
			case States.Movement:
				float fInputValue;

				if (fMovementAnimator > 0.0f)
				{
					fInputValue = fMovementAnimator + 1.0f;
				}
				else
				{
					fInputValue = fSpeedAnimator;
				}

				vecInitialVelocity = transform.forward * fInputValue * 4.0f;
				vecInitialVelocity.y = -0.1f;
				break;
			case States.Leap:
				vecInitialVelocity = transform.forward * 4.0f * fMovementAnimator;
				vecInitialVelocity.y = -6.0f;
				break;
			case States.HopFall:
			case States.LeapFall:
				vecInitialVelocity = transform.forward * 8.0f;
				vecInitialVelocity.y = -0.5f;
				break;
			default:
				break;
		}

		m_vecFallForwardVelocity = new Vector3(vecInitialVelocity.x, 0.0f, vecInitialVelocity.z);
		m_fInitialVelocity = vecInitialVelocity.y;
	}

	private void DismountLeftEnter()
	{
		m_eState = States.DismountLeft;
		SetAnimatorFlag(AnimatorFlag.tDismountLeft);
	}

	/// <summary>
	/// Waits out the crossfade into the dismount clip, then ends the character once the clip is 62
	/// percent through (normalizedTime 0.62).
	/// </summary>
	private void DismountLeftExecute()
	{
		if (m_cAnimator.IsInTransition(COMMON_ANIMATOR_LAYER))
		{
			return;
		}

		if (m_cCurrentStateInfo.nameHash == m_nDismountLeftState)
		{
			if (m_cCurrentStateInfo.normalizedTime >= 0.62f)
			{
				AbeDismounted();
			}
		}
	}

	private void DismountLeftExit()
	{
	}

	private void DismountRightEnter()
	{
		m_eState = States.DismountRight;
		SetAnimatorFlag(AnimatorFlag.tDismountRight);
	}

	/// <summary>
	/// Same timing as DismountLeftExecute, on the right-hand clip.
	/// </summary>
	private void DismountRightExecute()
	{
		if (m_cAnimator.IsInTransition(COMMON_ANIMATOR_LAYER))
		{
			return;
		}

		if (m_cCurrentStateInfo.nameHash == m_nDismountRightState)
		{
			if (m_cCurrentStateInfo.normalizedTime >= 0.62f)
			{
				AbeDismounted();
			}
		}
	}
	
	private void DismountRightExit()
	{
	}
	
	private void FallEnter()
	{
		// Must be called before m_eState becomes Fall, so the velocity comes from the state being
		// left. With these lines swapped, it would always use the zero default.
		SetFallVelocity(m_eState);
		m_eState = States.Fall;
		m_cAnimator.CrossFade(m_nFallState, 0.05f, COMMON_ANIMATOR_LAYER, 0.0f);
		// Root motion is off while falling; FallExit turns it back on.
		ApplyAnimatorDelta = false;
	}

	private void FallExecute()
	{
		// Bouncing off a side reverses the horizontal velocity and restarts the air resistance
		// timing.
		if (m_bHitSides)
		{
			m_fAirResistanceTime = 0.0f;
			m_vecFallForwardVelocity = -m_vecFallForwardVelocity;
		}

		if (m_bOnGround)
		{
			// Landing after a freefall longer than the difficulty's damage start distance becomes
			// Fall damage, and TakeDamageInterface then chooses Land or Die.
			if (m_fFreefallDistanceTotal > m_cFallDamageStartRange.GetDifficultyValue())
			{
				TakeDamageInterface(new TakeDamageMessage(TakeDamageMessage.Types.Fall, GetFallDamage(), 0.0f, transform));
			}
			else
			{
				SetState(JAWStateMachine.SMStates.AbeElumLand, false, false);
			}
		}
	}

	private void FallExit()
	{
		ApplyAnimatorDelta = true;
	}

	/// <summary>
	/// Entry point for arriving through a sideways door. The door and the entry point are stored
	/// before the state switch so the Enter handler can use them.
	/// </summary>
	public void FromSidewaysDoorSetState(SidewaysDoor door, EntryPoint.IdName entry, bool immediate = false)
	{
		m_sidewaysDoor = door;
		m_entry = entry;
		SetState(JAWStateMachine.SMStates.AbeElumFromSidewaysDoor, false, false);
	}

	private void FromSidewaysDoorEnter()
	{
		// Gravity and root motion are off while the character teleports and waits for the camera.
		// The character is also hidden until FromSidewaysDoorExecute shows it again.
		GravityEnabled = false;
		ApplyAnimatorDelta = false;

		bSidewaysDoorAnimationPlayed = true;
		SetAnimatorFlag(AnimatorFlag.None);

		// An Invalid entry teleports to the linked exit door's position; a named entry uses this
		// door's own position.
		if (m_entry == EntryPoint.IdName.Invalid)
		{
			Teleport(m_sidewaysDoor.ExitDoor.ToDoorPosition, true, true /* determined by SidewaysDoor.cs */, true);
		}
		else
		{
			Teleport(m_sidewaysDoor.ToDoorPosition, true, true, true);
		}

		Ground();

		State = States.ExitSidewaysDoor;

		if (m_sidewaysDoor.TransitionAnimation != null)
		{
			App.camera.StartAnimation(m_sidewaysDoor.TransitionAnimation, m_sidewaysDoor.ReverseAnimation, false);
		}

		hidden = true;
	}

	private void FromSidewaysDoorExecute()
	{
		// Nothing happens until the camera reaches its target, or while no door is set.
		if (false == App.camera.IsAtTarget() || m_sidewaysDoor == null)
		{
			return;
		}

		// Runs once: the first frame with a settled camera fires the door exit animation, shows
		// the character and restores gravity and root motion.
		if (bSidewaysDoorAnimationPlayed)
		{
			SetAnimatorFlag(AnimatorFlag.tFromSidewaysDoor);
		
			hidden = false;
			bSidewaysDoorAnimationPlayed = false;
			
			GravityEnabled = true;

			ApplyAnimatorDelta = true;
		}

		// Arbitrary one frame check so as to allow corrections to foot positioning
		if (m_cCurrentStateInfo.nameHash == m_nIdleState && !m_cAnimator.IsInTransition(COMMON_ANIMATOR_LAYER))
		{
			SetState(JAWStateMachine.SMStates.AbeElumIdle, false, false);
		}
	}

	private void FromSidewaysDoorExit()
	{
		m_sidewaysDoor = null;

		GravityEnabled = true;
		ApplyAnimatorDelta = true;
	}

	/// <summary>
	/// The wall bump plays a vibration, and HitWallExecute waits for the animator to return to
	/// Idle.
	/// </summary>
	private void HitWallEnter()
	{
		m_eState = States.HitWall;
		SetAnimatorFlag(AnimatorFlag.tHitWall);
		DoWallCollisionVibration();
	}

	private void HitWallExecute()
	{
		if (m_cCurrentStateInfo.nameHash == m_nIdleState && !m_cAnimator.IsInTransition(COMMON_ANIMATOR_LAYER))
		{
			SetState(JAWStateMachine.SMStates.AbeElumIdle, false, false);
		}
	}

	private void HitWallExit()
	{
	}

	private void HopEnter()
	{
		m_eState = States.Hop;
		SetAnimatorFlag(AnimatorFlag.tHop);
		// Gravity and automatic spline bound search stay off for the whole hop. HopExit restores
		// both and turns the motion target off.
		GravityEnabled = false;
		SmartSplineController.m_bAutomaticBoundSearchEnabled = false; // no edge sensitivity

		// animation motion target code
		m_bJAWTMActive = true;
		// Scales the clip's motion so it covers the actual distance: 5.0 / 4.7 is about 1.06 for a
		// default hop.
		m_fJAWTMScale = m_fActualHopDisplacement / m_fAnimatedHopDisplacement;
	}

	private void HopExecute()
	{
		// On each frame, EvaluateLogic handling the hop state ends the update, and a wall turns
		// the hop into HitWall. Once out of transition, the next ground state is queued from
		// input: walking movement when pressing forward, Idle otherwise.
		if (EvaluateLogic(new int[] { m_nHopState })) { return; }
		if (HitWall())
		{
			SetState(JAWStateMachine.SMStates.AbeElumHitWall, false, false);
			return;
		}
		if (m_cAnimator.IsInTransition(COMMON_ANIMATOR_LAYER)) { return; }


		if (InputInFacingDirection)
		{
			SetAnimatorFlag(AnimatorFlag.tMovement);
			SetAnimatorMovementAndSpeed(m_fMovementMin, InputManager.WalkSpeed());
		}
		else
		{
			SetAnimatorFlag(AnimatorFlag.tIdle);
		}
	}

	private void HopExit()
	{
		// The end of a hop is posted as a noise.
		EventEar.GetInstance().PostEvent(EventEar.Event.Noise, transform);
		GravityEnabled = true;
		SmartSplineController.m_bAutomaticBoundSearchEnabled = true;

		// animation motion target code
		m_bJAWTMActive = false;
	}

	private void HopFallEnter()
	{
		m_eState = States.HopFall;
		SetAnimatorFlag(AnimatorFlag.tHopFall);
		GravityEnabled = false;
		SmartSplineController.m_bAutomaticBoundSearchEnabled = false; // no edge sensitivity

		// animation motion target code
		m_bJAWTMActive = true;
		// A hop that drops uses the shorter fall clip: 5.0 / 3.7 is about 1.35.
		m_fJAWTMScale = m_fActualHopDisplacement / m_fAnimatedHopFallDisplacement;
	}

	private void HopFallExecute()
	{
		// Transition from HopFall That's nice, but is it even needed, maybe for matching targets
		if ((m_cCurrentStateInfo.nameHash == m_nHopFallState && m_cNextStateInfo.nameHash == m_nFallState) ||
			m_cCurrentStateInfo.nameHash == m_nFallState)
		{
			// Hands over to the Fall state once the animator is in Fall, or is already crossfading
			// from HopFall into it.
			SetState(JAWStateMachine.SMStates.AbeElumFall, false, false);
		}
	}

	private void HopFallExit()
	{
		GravityEnabled = true;
		SmartSplineController.m_bAutomaticBoundSearchEnabled = true;

		m_fInitialVelocity = InitialFallVelocity; // cheeky

		// animation motion target code
		m_bJAWTMActive = false;
	}

	private void IdleEnter()
	{
		m_eState = States.Idle;
		SetAnimatorFlag(AnimatorFlag.tIdle);
		fMovementAnimator = 0.0f; // Anti Jitter
	}

	/// <summary>
	/// Input priority while idle is: chant, then gamespeak, then the bird ring, then the dismount
	/// inputs, then jump, and finally forward input for Movement or backward input for Turn. No
	/// input is read during a crossfade.
	/// </summary>
	private void IdleExecute()
	{
		if (m_cAnimator.IsInTransition(COMMON_ANIMATOR_LAYER))
		{
			return;
		}

		if (InputManager.Chant())
		{
			SetState(JAWStateMachine.SMStates.AbeElumGamespeakChant, false, false);
			return;
		}

		// The assignment keeps the command in m_eGamespeakAction, which is saved with the state.
		// Both fart variants lead to the same state.
		if ((m_eGamespeakAction = InputManager.AbeGamespeak()) != null)
		{
			switch (m_eGamespeakAction)
			{
				case States.GamespeakHello:
					SetState(JAWStateMachine.SMStates.AbeElumGamespeakHello, false, false);
					return;
				case States.GamespeakFollowMe:
					SetState(JAWStateMachine.SMStates.AbeElumGamespeakFollowMe, false, false);
					return;
				case States.GamespeakWait:
					SetState(JAWStateMachine.SMStates.AbeElumGamespeakWait, false, false);
					return;
				case States.GamespeakAllOYa:
					SetState(JAWStateMachine.SMStates.AbeElumGamespeakAllOYa, false, false);
					return;
				case States.GamespeakLaugh:
					SetState(JAWStateMachine.SMStates.AbeElumGamespeakLaugh, false, false);
					return;
				case States.GamespeakFart:
				case States.GamespeakFartPuzzle:
					SetState(JAWStateMachine.SMStates.AbeElumGamespeakFart, false, false);
					return;
				case States.GamespeakWhistle1:
					SetState(JAWStateMachine.SMStates.AbeElumGamespeakWhistle1, false, false);
					return;
				case States.GamespeakWhistle2:
					SetState(JAWStateMachine.SMStates.AbeElumGamespeakWhistle2, false, false);
					return;
				default:
					break;
			}
		}

		// bird ring
		if (InputManager.Chant())
		{
			m_cBirdRing.CreateRing();
		}
		else
		{
			m_cBirdRing.EndRing();
		}

		// Down, Interact or Crouch each start a dismount.
		if (InputManager.AnalogDown() || InputManager.Interact() || InputManager.Crouch())
		{
			Dismount();
			return;
		}

		if (InputManager.Jump())
		{
			Jump();
			return;
		}

		if (InputInFacingDirection)
		{
			SetState(JAWStateMachine.SMStates.AbeElumMovement, false, false);
		}
		else if (InputInOppositeFacingDirection)
		{
			SetState(JAWStateMachine.SMStates.AbeElumTurn, false, false);
		}
	}

	private void IdleExit()
	{
		// Leaving Idle always ends the bird ring.
		m_cBirdRing.EndRing();
	}

	private void LandEnter()
	{
		m_eState = States.Land;
		// Land crossfades straight to the clip hash with a 0.05 blend instead of using a trigger.
		m_cAnimator.CrossFade(m_nLandState, 0.05f, COMMON_ANIMATOR_LAYER, 0.0f);

		DoAbeElumPlayerLandVibration();

		// Stores this fall's distance as the last fall's distance.
		m_fFreefallDistanceTotalLastFall = m_fFreefallDistanceTotal;
	}

	private void LandExecute()
	{
		if (EvaluateLogic(new int[] { m_nLandState })) { return; }

		if (m_cAnimator.IsInTransition(COMMON_ANIMATOR_LAYER))
		{
			return;
		}

		// Once out of transition, Movement or Idle is queued from the current input.
		if (InputInFacingDirection)
		{
			SetAnimatorFlag(AnimatorFlag.tMovement);
		}
		else
		{
			SetAnimatorFlag(AnimatorFlag.tIdle);
		}
	}

	private void LandExit()
	{
	}
	
	private void LeapEnter()
	{
		m_eState = States.Leap;
		// Clears pending triggers and crossfades straight to the leap. The jump buffer is cleared
		// so the press that started this leap does not chain another one.
		ClearAnimatorFlags();
		m_cAnimator.CrossFade(m_nLeapState, 0.05f, COMMON_ANIMATOR_LAYER, 0.0f);
		GravityEnabled = false;
		SmartSplineController.m_bAutomaticBoundSearchEnabled = false; // no edge sensitivity
		// Marks the character as running, so a chained Jump from LeapExecute takes the leap branch
		// of JumpingDownGap; LeapExit clears the flag.
		m_bRunning = true;
		InputManager.ClearJumpPressedRecently();
	}
	
	private void LeapExecute()
	{
		// When EvaluateLogic handles the leap, releasing forward ends it in SkidStop.
		if (EvaluateLogic(new int[] { m_nLeapState }))
		{
			if (!InputInFacingDirection)
			{
				SetState(JAWStateMachine.SMStates.AbeElumSkidStop, false, false);
			}
			return;
		}
		if (HitWall())
		{
			SetState(JAWStateMachine.SMStates.AbeElumHitWall, false, false);
			return;
		}

		// Abe Elum Specific
		if (IsInterruptable)
		{
			// In the interruptable window, releasing forward skids to a stop, and a recent jump
			// press chains another leap at full speed.
			if (!InputInFacingDirection)
			{
				SetState(JAWStateMachine.SMStates.AbeElumSkidStop, false, false);
				return;
			}

			if (InputManager.JumpPressedRecently())
			{
				InputManager.ClearJumpPressedRecently();
				Jump();
				SetAnimatorMovementAndSpeed(fMovementAnimator, m_fSpeedMax);
			}
		}
	}

	private void LeapExit()
	{
		// The landing posts a noise and restores bound search, gravity and walking.
		EventEar.GetInstance().PostEvent(EventEar.Event.Noise, transform);
		SmartSplineController.m_bAutomaticBoundSearchEnabled = true;
		GravityEnabled = true;
		m_bRunning = false;
	}

	private void LeapFallEnter()
	{
		m_eState = States.LeapFall;
		SetAnimatorFlag(AnimatorFlag.tLeapFall);
		GravityEnabled = false;
		SmartSplineController.m_bAutomaticBoundSearchEnabled = false; // no edge sensitivity

		// animation motion target code
		m_bJAWTMActive = true;
		// 7.0 / 5.7 is about 1.23 for a default leap.
		m_fJAWTMScale = m_fActualLeapDisplacement / m_fAnimatedLeapFallDisplacement;
	}

	private void LeapFallExecute()
	{
		// Transition from LeapFall That's nice, but is it even needed, maybe for matching targets
		if ((m_cCurrentStateInfo.nameHash == m_nLeapFallState && m_cNextStateInfo.nameHash == m_nFallState) ||
			m_cCurrentStateInfo.nameHash == m_nFallState)
		{
			// Same handover to Fall as in HopFallExecute.
			SetState(JAWStateMachine.SMStates.AbeElumFall, false, false);
		}
	}

	private void LeapFallExit()
	{
		SmartSplineController.m_bAutomaticBoundSearchEnabled = true;
		GravityEnabled = true;
		m_fInitialVelocity = InitialFallVelocity;

		// animation motion target code
		m_bJAWTMActive = false;
	}

	private void MountLeftEnter()
	{
		m_eState = States.MountLeft;
		// A crossfade of 0.0 snaps straight into the mount clip, and MountLeftExecute waits for
		// the animator to reach Idle.
		m_cAnimator.CrossFade(m_nMountLeftState, 0.0f, COMMON_ANIMATOR_LAYER, 0.0f);
	}
	
	private void MountLeftExecute()
	{
		if (m_cCurrentStateInfo.nameHash == m_nIdleState && !m_cAnimator.IsInTransition(COMMON_ANIMATOR_LAYER))
		{
			SetState(JAWStateMachine.SMStates.AbeElumIdle, false, false);
		}
	}
	
	private void MountLeftExit()
	{
	}
	
	private void MountRightEnter()
	{
		m_eState = States.MountRight;
		m_cAnimator.CrossFade(m_nMountRightState, 0.0f, COMMON_ANIMATOR_LAYER, 0.0f);
	}
	
	/// <summary>
	/// Same exit as MountLeftExecute.
	/// </summary>
	private void MountRightExecute()
	{
		if (m_cCurrentStateInfo.nameHash == m_nIdleState && !m_cAnimator.IsInTransition(COMMON_ANIMATOR_LAYER))
		{
			SetState(JAWStateMachine.SMStates.AbeElumIdle, false, false);
		}
	}
	
	private void MountRightExit()
	{
	}

	private void MovementEnter()
	{
		m_eState = States.Movement;
		SetAnimatorFlag(AnimatorFlag.tMovement);

		// Entering with the stick in the run zone starts running at once.
		if (InputManager.CurrentHorizontalStickAction == InputManager.HorizontalStickAction.Run
			&& !m_bRunning)
		{
			m_bRunning = true;
		}
	}

	/// <summary>
	/// Runs every frame in Movement but acts only while the animator is in the Movement state. It
	/// decides between walk and run, handles jump, walls, skids and stops, and blends
	/// fMovementAnimator. EvaluateLogic is checked last, outside transitions.
	/// </summary>
	private void MovementExecute()
	{
		// Moving posts a suspicious noise every frame.
		EventEar.GetInstance().PostEvent(EventEar.Event.SuspiciousNoise, transform);

		if (m_cCurrentStateInfo.nameHash == m_nMovementState)
		{
			// Without the button-to-run setting, pushing the stick into the run zone starts
			// running; with it, the run modifier does. Neither branch here stops running.
			if(!GlobalSettings.ButtonToRunHack())
			{
				if (InputManager.CurrentHorizontalStickAction == InputManager.HorizontalStickAction.Run
				&& !m_bRunning)
				{
					m_bRunning = true;
				}
			}
			else if(InputManager.RunModifier())
			{
				m_bRunning = true;
			}

			// Jump Attempt
			if (InputManager.Jump())
			{
				Jump();
				return;
			}

			if (m_bRunning)
			{
				// The distance is kept through a skid turn by way of
				// m_bClearDistanceMovedWhileRunning.
				m_fDistanceMovedWhileRunning += Mathf.Abs(SmartSplineController.m_fDeltaDistance);

				// A side hit becomes HitWall only when wall hits are enabled; otherwise running
				// goes on.
				if (m_bHitSides && HitWallIsEnabled())
				{
					SetState(JAWStateMachine.SMStates.AbeElumHitWall, false, false);
					return;
				}
				else
				{
					// Force Walk
					if(GlobalSettings.ButtonToRunHack() && !InputManager.RunModifier())
					{
						m_bRunning = false;
					}
					// When the stick changes zone and skidding is enabled, reversing gives
					// SkidTurn, staying forward at walk drops to walking, and releasing gives
					// SkidStop. Without skidding, releasing the stick goes straight to idle.
					if (InputManager.HorizontalAxisStateChanged())
					{
						if (SkiddingIsEnabled())
						{
							if (InputInOppositeFacingDirection)
							{
								SetState(JAWStateMachine.SMStates.AbeElumSkidTurn, false, false);
								// Keeps the running distance through MovementExit so that it
								// carries into the skid turn.
								m_bClearDistanceMovedWhileRunning = false;
								return;
							}
							else if (InputInFacingDirection)
							{
								if (InputManager.CurrentHorizontalStickAction == InputManager.HorizontalStickAction.Walk)
									m_bRunning = false;
							}
							else
							{
								SetState(JAWStateMachine.SMStates.AbeElumSkidStop, false, false);
								return;
							}
						}
						else if (InputInFacingDirection)
						{
							if (InputManager.CurrentHorizontalStickAction == InputManager.HorizontalStickAction.Walk)
								m_bRunning = false;
						}
						else
						{
							GoToIdle();
							return;
						}
					}

					// The blend target depends on the current value: below 1 it climbs toward full
					// run, and at 1 or above toward overdrive at 2.
					if (fMovementAnimator < m_fMovementMax)
					{
						BlendToRun(1.0f, false);
					}
					else
					{
						BlendToOverdrive(m_fMovementOverdrive);
					}
				}
			}
			else
			{
				if (m_fDistanceMovedWhileRunning != 0.0f)
				{
					m_fDistanceMovedWhileRunning = 0.0f;
				}

				// While walking, backward input turns and a centred stick idles. Otherwise the
				// blend falls from overdrive to 1, or from run to 0.
				if (InputInOppositeFacingDirection)
				{
					SetState(JAWStateMachine.SMStates.AbeElumTurn, false, false);
					return;
				}
				else
				{
					// Force Run
					if(GlobalSettings.ButtonToRunHack() && InputManager.RunModifier())
					{
						m_bRunning = true;
					}
					if (InputManager.CurrentHorizontalStickPosition == InputManager.HorizontalStickPosition.Centre)
					{
						GoToIdle();
						return;
					}
					else
					{
						if (fMovementAnimator > m_fMovementMax)
						{
							BlendFromOverdrive(m_fMovementMax);
						}
						else
						{
							BlendFromRun(m_fMovementMin, false);
						}

						// SmoothStep with t = deltaTime * 10 eases the speed toward the stick's
						// walk speed. At 60 fps t is about 0.167, which eases to about 0.074, so
						// about 7 percent of the gap closes each frame.
						fSpeedAnimator = Mathf.SmoothStep(fSpeedAnimator, InputManager.WalkSpeed(), Time.deltaTime * 10.0f);
					}
				}
			}
		}

		if (!m_cAnimator.IsInTransition(COMMON_ANIMATOR_LAYER))
		{
			if (EvaluateLogic(new int[] { m_nMovementState })) { return; }
		}
	}

	private void MovementExit ()
	{
		// Every exit stops running. The distance is kept only when the skid-turn branch asked for
		// it, and the flag is then reset to true.
		m_bRunning = false;

		if (m_bClearDistanceMovedWhileRunning)
		{
			m_fDistanceMovedWhileRunning = 0.0f;
		}
		
		m_bClearDistanceMovedWhileRunning = true;
	}

	private void PossessionEnter()
	{
		m_eState = States.Possession;
		SetAnimatorFlag(AnimatorFlag.None);

		AkSoundEngine.PostEvent("Play_Abe_Possess", gameObject);
		AkSoundEngine.PostEvent("Set_Voice_Volume_abe_chant", gameObject);
	}

	private void PossessionExecute()
	{
	}

	private void PossessionExit()
	{
	}

	private void PostPossessionEnter()
	{
		m_eState = States.Possession;
		SetAnimatorFlag(AnimatorFlag.None);

		// Restarts the timer with the wait passed to PossessionEnded.
		m_cPostPossessionTimer.Stop(true);
		m_cPostPossessionTimer.Start(m_fPostPossessionWaitTime);
	}

	private void PostPossessionExecute()
	{
		// When the wait expires, the camera pans to m_Abe.m_cAbeElum if this character is within
		// one screen width of the view (viewport x between -1 and 2), and cuts otherwise. Control
		// then returns to this character.
		if (m_cPostPossessionTimer.State == Timer.TimerState.Expired)
		{
			Vector3 vecScreenPos = App.getInstance().m_AbeCam.cCamera.WorldToViewportPoint(transform.position);
			if (vecScreenPos.x > -1.0f && vecScreenPos.x < 2.0f)
			{
				App.getInstance().m_AbeCam.StartPan(App.getInstance().m_Abe.m_cAbeElum.transform.position, 1.0f);
			}
			else
			{
				App.getInstance().m_AbeCam.StartCut(App.getInstance().m_Abe.m_cAbeElum.transform.position, 1.0f);
			}
			App.getInstance().SetPlayer(this, true);
			m_cPostPossessionTimer.Stop(true);
		}
		else if (m_cPostPossessionTimer.State == Timer.TimerState.NotStarted)
		{
			// With the timer not started, once the camera is at its target the chant is ended, the
			// end of possession is announced and Abe laughs.
			if (App.getInstance().m_AbeCam.IsAtTarget())
			{
				StoppedChanting();

				EventEar.GetInstance().PostEvent(EventEar.Event.SligPossessionEnded, transform);
				SetState(JAWStateMachine.SMStates.AbeElumGamespeakLaugh, false, false);
			}
		}
	}

	private void PostPossessionExit()
	{
	}

	private void SkidStartEnter()
	{
		m_eState = States.SkidStart;
		SetAnimatorFlag(AnimatorFlag.tSkidStart);
	}

	private void SkidStartExecute()
	{
		if (EvaluateLogic(new int[] { m_nSkidStartState })) { return; }

		if (m_cAnimator.IsInTransition(COMMON_ANIMATOR_LAYER))
		{
			return;
		}

		// During SkidStart, reverse input queues the skid turn, and anything else queues the skid
		// stop.
		if (InputInOppositeFacingDirection)
		{
			SetAnimatorFlag(AnimatorFlag.tSkidTurn);
		}
		else
		{
			SetAnimatorFlag(AnimatorFlag.tSkidStop);
		}
	}

	private void SkidStartExit()
	{
	}

	private void SkidStopEnter()
	{
		m_eState = States.SkidStop;
		SetAnimatorFlag(AnimatorFlag.tSkidStop);
	}

	private void SkidStopExecute()
	{
		if (m_cAnimator.IsInTransition(COMMON_ANIMATOR_LAYER))
		{
			return;
		}
		// A skid that ends at an edge becomes Teeter before any input is read.
		if (CanTeeter())
		{
			SetState(JAWStateMachine.SMStates.AbeElumTeeter, false, false);
			return;
		}

		// Abe Elum Specific;
		if (IsInterruptable)
		{
			// Priority in the interruptable window is: reverse input turns, forward input resumes
			// Movement, then jump, then dismount.
			if (InputInOppositeFacingDirection)
			{
				SetState(JAWStateMachine.SMStates.AbeElumTurn, false, false);
				return;
			}
			else if (InputInFacingDirection)
			{
				SetState(JAWStateMachine.SMStates.AbeElumMovement, false, false);
				return;
			}
			else if (InputManager.Jump())
			{
				Jump();
				return;
			}
			else if (InputManager.AnalogDown() || InputManager.Interact() || InputManager.Crouch())
			{
				Dismount();
				return;
			}
		}

		if (m_cCurrentStateInfo.nameHash == m_nIdleState && !m_cAnimator.IsInTransition(COMMON_ANIMATOR_LAYER))
		{
			GoToIdle();
		}
	}

	private void SkidStopExit()
	{
		fMovementAnimator = 0.0f; // Anti Jitter
	}

	private void SkidTurnEnter()
	{
		m_eState = States.SkidTurn;
		SetAnimatorFlag(AnimatorFlag.tSkidTurn);
		SmartSplineController.RotatingOffSpline = true; // For Edge Sensitivity
	}

	private void SkidTurnExecute()
	{
		// The skid turn ends when the animator is back in Movement.
		if (m_cCurrentStateInfo.nameHash == m_nMovementState && !m_cAnimator.IsInTransition(COMMON_ANIMATOR_LAYER))
		{
			SetState(JAWStateMachine.SMStates.AbeElumMovement, false, false);
		}
	}

	private void SkidTurnExit()
	{
		fMovementAnimator = m_fMovementMax; // Anti Jitter
		SmartSplineController.RotatingOffSpline = false; // For Edge Sensitivity
	}

	private void TeeterEnter()
	{
		m_eState = States.Teeter;
		SetAnimatorFlag(AnimatorFlag.tTeeter);
		// Gravity stays off while teetering; TeeterExit restores it.
		GravityEnabled = false;

		RaycastHit hitInfo;
		Vector3 origin = Vector3.zero;
		if (FacingRight)
		{
			// Samples the floor one controller radius behind the facing direction, along the
			// spline.
			origin = SmartSplineController.CalculatePointAlongSpline(-m_cCharacterController.radius);
		}
		else
		{
			origin = SmartSplineController.CalculatePointAlongSpline(m_cCharacterController.radius);
		}

		// The ray starts at half the controller height and reaches down one full height into the
		// floor layer. If nothing is hit, the position is left unchanged.
		origin.y = transform.position.y + m_cCharacterController.height * 0.5f;
		if (!Physics.Raycast(origin, -Vector3.up, out hitInfo, m_cCharacterController.height, PhysicsMasks.FloorLayerMask))
			return;

		Vector3 vecHitScale = hitInfo.collider.transform.localScale;
		Vector3 vecHitRight = hitInfo.collider.transform.right;
		Vector3 vecHitPosition = hitInfo.collider.transform.position;

		// The edges are taken as half the floor transform's local X scale on either side of its
		// centre, along its right axis.
		Vector3 vecLeft = (vecHitScale.x * 0.5f * -vecHitRight) + vecHitPosition;
		Vector3 vecRight = (vecHitScale.x * 0.5f * vecHitRight) + vecHitPosition;

		// Picks the edge in the facing direction and projects the distance to it onto the floor's
		// right axis.
		float fOffset;
		if (Vector3.Dot(transform.forward, vecHitRight) >= 0.0f)
		{
			fOffset = Vector3.Dot(vecRight - transform.position, vecHitRight);
		}
		else
		{
			fOffset = Vector3.Dot(vecLeft - transform.position, vecHitRight);
		}

		// Moves to the edge and then 0.25 back. For example, a floor centred at x 0 with an X
		// scale of 10 has its right edge at 5, so a character at 4.6 facing right shifts by 0.4 -
		// 0.25 and stands at 4.75.
		transform.position += m_cSmartSplineController.Move((vecHitRight * fOffset) - (transform.forward * 0.25f), !SmartSplineController.m_bRotatingOffSpline);
	}

	private void TeeterExecute()
	{
		if (m_cAnimator.IsInTransition(COMMON_ANIMATOR_LAYER))
		{
			return;
		}

		// Teeter ends on its own when the animator reaches Idle, and reverse input interrupts it
		// with a Turn.
		if (m_cCurrentStateInfo.nameHash == m_nIdleState)
		{
			SetState(JAWStateMachine.SMStates.AbeElumIdle, false, false);
		}
		else
		{
			if (InputInOppositeFacingDirection)
			{
				SetState(JAWStateMachine.SMStates.AbeElumTurn, false, false);
			}
		}
	}

	private void TeeterExit()
	{
		GravityEnabled = true;
	}

	private void TurnEnter()
	{
		m_eState = States.Turn;
		SetAnimatorFlag(AnimatorFlag.tTurn);
		SmartSplineController.RotatingOffSpline = true; // For Edge Sensitivity
	}

	private void TurnExecute()
	{
		if (m_cAnimator.IsInTransition(COMMON_ANIMATOR_LAYER))
		{
			return;
		}

		// Turn ends as soon as the animator has left the Turn clip. Inside the clip, the
		// interruptable window allows forward, jump or dismount.
		if (m_cCurrentStateInfo.nameHash != m_nTurnState)
		{
			SetState(JAWStateMachine.SMStates.AbeElumIdle, false, false);
		}
		else
		{
			// Abe Elum Specific
			if (IsInterruptable)
			{
				if (InputInFacingDirection)
				{
					SetState(JAWStateMachine.SMStates.AbeElumMovement, false, false);
				}
				else if (InputManager.Jump())
				{
					Jump();
				}
				else if (InputManager.AnalogDown() || InputManager.Interact() || InputManager.Crouch())
				{
					Dismount();
				}
			}
		}
	}

	private void TurnExit()
	{
		SmartSplineController.RotatingOffSpline = false; // For Edge Sensitivity
	}

	private void ZapEnter()
	{
		m_eState = States.Zap;

		// The zap animation side follows the facing, and chanting is stopped in the same way as in
		// StoppedChanting.
		if (FacingRight)
		{
			SetAnimatorFlag(AnimatorFlag.tZapRight);
		}
		else
		{
			SetAnimatorFlag(AnimatorFlag.tZapLeft);
		}

		AkSoundEngine.PostEvent("Stop_Abe_Chant_Loop", gameObject);
		AkSoundEngine.PostEvent("Reset_Voice_Volume_abe_chant", gameObject);
		DestroyChantParticles();
		m_cBirdRing.EndRing();
	}

	private void ZapExecute()
	{
		if (m_cAnimator.IsInTransition(COMMON_ANIMATOR_LAYER))
		{
			return;
		}

		// Waits until both zap triggers have been consumed and the animator is back in Idle.
		if (!Animator.GetBool(AnimatorFlag.tZapLeft.ToString()) &&
			!Animator.GetBool(AnimatorFlag.tZapRight.ToString()) &&
			m_cCurrentStateInfo.nameHash == m_nIdleState)
		{
			SetState(JAWStateMachine.SMStates.AbeElumIdle, false, false);
		}
	}

	private void ZapExit()
	{
	}

	// =============================================================================
	// GAMESPEAK DEATH STATES
	// =============================================================================
	private void DeathExplosionEnter()
	{
		m_eState = States.DeathExplosion;
		SetAnimatorFlag(AnimatorFlag.None);

		// The gibs appear at mid-height of the controller.
		Vector3 position = transform.position;
		position.y += m_cCharacterController.height * 0.5f;

		Instantiate(m_cGibs, position, Quaternion.identity);

		AkSoundEngine.PostEvent("Play_Body_Death_Splatter_1", gameObject); 

		// Deactivating the GameObject stops this component's Update, so no later state runs here.
		// The respawn is scheduled with 3.0.
		gameObject.SetActive(false);

		App.getInstance().Respawn(3.0f);
	}

	private void DeathExplosionExecute()
	{
	}

	private void DeathExplosionExit()
	{
	}

	private void DeathShotIdleEnter()
	{
		m_eState = States.DeathShotIdle;
		SetAnimatorFlag(AnimatorFlag.None);

		App.getInstance().Respawn(3.0f);
	}

	private void DeathShotIdleExecute()
	{
	}

	private void DeathShotIdleExit()
	{
	}

	private void DeathShotLeftEnter()
	{
		m_eState = States.DeathShotLeft;
		SetAnimatorFlag(AnimatorFlag.tDeathShotLeft);
	}

	private void DeathShotLeftExecute()
	{
		// Moves to DeathShotIdle when the left shot death reaches its idle clip.
		if (m_cCurrentStateInfo.nameHash == m_nDeathShotIdleLeftState && !m_cAnimator.IsInTransition(COMMON_ANIMATOR_LAYER))
		{
			SetState(JAWStateMachine.SMStates.AbeElumDeathShotIdle, false, false);
		}
	}

	private void DeathShotLeftExit()
	{
	}

	private void DeathShotRightEnter()
	{
		m_eState = States.DeathShotRight;
		SetAnimatorFlag(AnimatorFlag.tDeathShotRight);
	}

	private void DeathShotRightExecute()
	{
		if (m_cCurrentStateInfo.nameHash == m_nDeathShotIdleRightState && !m_cAnimator.IsInTransition(COMMON_ANIMATOR_LAYER))
		{
			SetState(JAWStateMachine.SMStates.AbeElumDeathShotIdle, false, false);
		}
	}

	private void DeathShotRightExit()
	{
	}

	private void DeathShotRunningEnter()
	{
		m_eState = States.DeathShotRunning;
		SetAnimatorFlag(AnimatorFlag.tDeathShotRunning);
	}

	private void DeathShotRunningExecute()
	{
	}

	private void DeathShotRunningExit()
	{
	}

	// =============================================================================
	// GAMESPEAK STATES
	// =============================================================================
	private void GamespeakAllOYaEnter()
	{
		m_eState = States.GamespeakAllOYa;
		// AllOYa, FollowMe, Hello, Laugh and Wait all play the tHello animation; only the word
		// posted on exit differs.
		SetAnimatorFlag(AnimatorFlag.tHello);
	}

	private void GamespeakAllOYaExecute()
	{
		if (m_cCurrentStateInfo.nameHash == m_nIdleState && !m_cAnimator.IsInTransition(COMMON_ANIMATOR_LAYER))
		{
			SetState(JAWStateMachine.SMStates.AbeElumIdle, false, false);
		}
	}

	private void GamespeakAllOYaExit()
	{
		// The word is posted when the state exits, which in normal play follows the return to
		// Idle, not when the gesture starts.
		Ear2.GetInstance().PostWord(Ear2.Word.AbeAllOYa, transform);
		Speak();
	}

	private void GamespeakChantEnter()
	{
		m_eState = States.GamespeakChant;
		SetAnimatorFlag(AnimatorFlag.tChant);

		AkSoundEngine.PostEvent("Play_Abe_Chant_Loop", gameObject);

		// The particles spawn at Abe's position plus the offset and are parented to this
		// character; an existing effect is reused.
		Vector3 vecChantParticlePosition = m_cAbeTransform.position;
		
		vecChantParticlePosition += m_vecChantParticleOffset;
		
		if (m_cChantParticles == null)
		{
			m_cChantParticles = Instantiate(App.abe.m_cChantParticlePrefab, vecChantParticlePosition, Quaternion.identity) as GameObject;
			m_cChantParticles.transform.parent = transform;
		}
		
		// The targets are rebuilt from the Sligs inside the possession range each time chanting
		// starts.
		ClearPossessionTargets();
		
		AddSligsToPossessionTargetList(m_cPossessionRange);
		m_cBirdRing.CreateRing();
	}

	private void GamespeakChantExecute()
	{
		// The chant vibration pulse runs every frame in this state.
		StartAbePlayerChantVibrationPulse();

		if (InputManager.Chant())
		{
			Ear2.GetInstance().PostWord(Ear2.Word.AbeChant, transform);
			EventEar.GetInstance().PostEvent(EventEar.Event.AbeChanting, transform);

			// At most the first target whose timer has expired is possessed per frame. A Slig
			// switches this character to Possession, while a ChimeBells is possessed and chanting
			// continues.
			for (int i = 0; i < m_lstPossessionTargets.Count; ++i)
			{
				PossessionTargetInfo info = m_lstPossessionTargets[i];

				if (info.cPossessionTimer.State == Timer.TimerState.Expired)
				{
					m_cPossessedTarget = info.m_cTarget;

					if (m_cPossessedTarget.GetComponent<Slig>() != null)
					{
						Slig cPossessedSlig = m_cPossessedTarget.GetComponent<Slig>();
						cPossessedSlig.Possessed(this);

						CreatePossessionEffect(cPossessedSlig.m_Chest);
						SetState(JAWStateMachine.SMStates.AbeElumPossession, false, false);
					}
					else if (m_cPossessedTarget.GetComponent<ChimeBells>() != null)
					{
						ChimeBells cPossessedChimeBells = m_cPossessedTarget.GetComponent<ChimeBells>();
						cPossessedChimeBells.Possessed();

						CreatePossessionEffect(cPossessedChimeBells.m_clapper);
					}
					break;
				}
			}
		}
		else
		{
			// After the button is released, the chant ends only once no birds are flying to the
			// player and the hold timer has expired or never started.
			if (m_lstChantBirdsFlyingToPlayer.Count <= 0)
			{
				if (m_cHoldPlayerChantingForBirdsTimer.State == Timer.TimerState.Expired ||
					m_cHoldPlayerChantingForBirdsTimer.State == Timer.TimerState.NotStarted)
				{
					SetState(JAWStateMachine.SMStates.AbeElumIdle, false, false);
					StoppedChanting();
				}
			}
		}
	}

	private void GamespeakChantExit()
	{
		// Any exit clears the targets and stops the pulse and the hold timer, including an exit
		// into Possession.
		ClearPossessionTargets();
		StopAbePlayerChantVibrationPulse();
		m_cHoldPlayerChantingForBirdsTimer.Stop(true);
	}

	private void GamespeakFartEnter()
	{
		m_eState = States.GamespeakFart;
		SetAnimatorFlag(AnimatorFlag.tFart);
		// The fart particles attach under the rig path passed here.
		CreateMudokonFarticles("A_E_root/");
	}

	private void GamespeakFartExecute()
	{
		if (m_cCurrentStateInfo.nameHash == m_nIdleState && !m_cAnimator.IsInTransition(COMMON_ANIMATOR_LAYER))
		{
			SetState(JAWStateMachine.SMStates.AbeElumIdle, false, false);
		}
	}

	private void GamespeakFartExit()
	{
		Ear2.GetInstance().PostWord(Ear2.Word.AbeFart, transform);
		Speak();
	}

	private void GamespeakFollowMeEnter()
	{
		m_eState = States.GamespeakFollowMe;
		SetAnimatorFlag(AnimatorFlag.tHello);
	}

	private void GamespeakFollowMeExecute()
	{
		if (m_cCurrentStateInfo.nameHash == m_nIdleState && !m_cAnimator.IsInTransition(COMMON_ANIMATOR_LAYER))
		{
			SetState(JAWStateMachine.SMStates.AbeElumIdle, false, false);
		}
	}

	private void GamespeakFollowMeExit()
	{
		Ear2.GetInstance().PostWord(Ear2.Word.AbeFollowMe, transform);
		Speak();
	}

	private void GamespeakHelloEnter()
	{
		m_eState = States.GamespeakHello;
		SetAnimatorFlag(AnimatorFlag.tHello);
	}

	private void GamespeakHelloExecute()
	{
		if (m_cCurrentStateInfo.nameHash == m_nIdleState && !m_cAnimator.IsInTransition(COMMON_ANIMATOR_LAYER))
		{
			SetState(JAWStateMachine.SMStates.AbeElumIdle, false, false);
		}
	}

	private void GamespeakHelloExit()
	{
		Ear2.GetInstance().PostWord(Ear2.Word.AbeHello, transform);
		Speak();
	}

	private void GamespeakLaughEnter()
	{
		m_eState = States.GamespeakLaugh;
		SetAnimatorFlag(AnimatorFlag.tHello);
	}

	private void GamespeakLaughExecute()
	{
		if (m_cCurrentStateInfo.nameHash == m_nIdleState && !m_cAnimator.IsInTransition(COMMON_ANIMATOR_LAYER))
		{
			SetState(JAWStateMachine.SMStates.AbeElumIdle, false, false);
		}
	}

	private void GamespeakLaughExit()
	{
		Ear2.GetInstance().PostWord(Ear2.Word.AbeLaugh, transform);
		Speak();
	}

	private void GamespeakWaitEnter()
	{
		m_eState = States.GamespeakWait;
		SetAnimatorFlag(AnimatorFlag.tHello);
	}

	private void GamespeakWaitExecute()
	{
		if (m_cCurrentStateInfo.nameHash == m_nIdleState && !m_cAnimator.IsInTransition(COMMON_ANIMATOR_LAYER))
		{
			SetState(JAWStateMachine.SMStates.AbeElumIdle, false, false);
		}
	}

	private void GamespeakWaitExit()
	{
		Ear2.GetInstance().PostWord(Ear2.Word.AbeWait, transform);
		Speak();
	}

	private void GamespeakWhistle1Enter()
	{
		m_eState = States.GamespeakWhistle1;
		SetAnimatorFlag(AnimatorFlag.tWhistle1);
	}

	private void GamespeakWhistle1Execute()
	{
		if (m_cCurrentStateInfo.nameHash == m_nIdleState && !m_cAnimator.IsInTransition(COMMON_ANIMATOR_LAYER))
		{
			SetState(JAWStateMachine.SMStates.AbeElumIdle, false, false);
		}
	}

	private void GamespeakWhistle1Exit()
	{
		Ear2.GetInstance().PostWord(Ear2.Word.AbeWhistle1, transform);
		Speak();
	}

	private void GamespeakWhistle2Enter()
	{
		m_eState = States.GamespeakWhistle2;
		// The whistle states use their own triggers instead of tHello.
		SetAnimatorFlag(AnimatorFlag.tWhistle2);
	}

	private void GamespeakWhistle2Execute()
	{
		if (m_cCurrentStateInfo.nameHash == m_nIdleState && !m_cAnimator.IsInTransition(COMMON_ANIMATOR_LAYER))
		{
			SetState(JAWStateMachine.SMStates.AbeElumIdle, false, false);
		}
	}

	private void GamespeakWhistle2Exit()
	{
		// The word is posted on exit, as with the other gamespeak words.
		Ear2.GetInstance().PostWord(Ear2.Word.AbeWhistle2, transform);
		Speak();
	}
	// =============================================================================
}
