/*
 * Defines the player character's animator flag names, hashed animator state IDs and tuning fields,
 * and handles Elum mounting and a few helper queries. Mounting runs MountElum, which picks a spawn
 * point on Elum's mount spline, then CreateAbeElum, which spawns the combined AbeElum object,
 * hands it the player role and health, and hides Abe with gravity off. DismountElum reverses this:
 * it makes Abe the player again, moves him to the AbeElum root, snaps him to the floor, takes the
 * health back and restores the spirit ring. Both directions rely on m_cElum and m_cAbeElum being
 * set, and both repoint every slig at whichever object is now the player.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[AddComponentMenu("Scripts/Characters/Abe")]
[System.Serializable]
public partial class Abe : ControllableCharacter, AIMessageDamage
{
	/// <summary>
	/// Serialized so it can be chosen per instance in the Inspector; read and written through
	/// InitialState.
	/// </summary>
	[SerializeField]
	InitialStates m_eInitialState = InitialStates.Idle;

	const int START_DELAY = 5;
	private int delayFrames = 0;
	/// <summary>
	/// Looks up the state object for each state-machine identifier.
	/// </summary>
	private Dictionary<JAWStateMachine.SMStates, JAWState> m_dictStateMachine;

	public InitialStates InitialState
	{
		get { return m_eInitialState; }
		set { m_eInitialState = value; }
	}

	///////////////////////////////////////////////////////////////////////////////
	// Variables

	// status
	private String[] m_astrAnimatorFlags = new String[]
	{
		"bSwitchSpeed",
		"bEndAnim",
		"bRightHandHold",
		"bLeftHandHold",
		"bHandPull",
		"bFlung",
		"bMove",
		"bLeap",
		"bHop",
		"bReachedJumpHangPosition",
		"bRepeatLeap",
		"bCrossfadeOppositeFoot",
		"bFall",
		"bLand",
		"bLeft",
		"bRollAfterLeap",
		"bHitWall",
		"bHitWallFall",
		"bHitWallAccumulateDirection",
		"bPushWall",
		"bGetUp",
		"bCrouching",
		"bLevel",
		"bRollHop",
		"bRollBoost",
		"bRollBegin",
		"bSkipHoistAnim",
		"bItem",
		"bGamespeaking",
		"bFartSound",
		"bLaughSound",
		"bZap",
		"bZapSync",
		"bShrykull",
		"bChant",
		"bWell",
		"bParalysed",
		"bShiver",
		"bShake",
		"bScold",
		"bLookUp",
		"bSleeping",
		"bFromSlingGrab",
		"bKnockOverBack",
		"bClimbDown",
		"bPossessed",
		"bExitDoor",
		"bSwitchOff",
		"bSwitchOn",
		"bExitMine",
		"bButton",
		"bPull",
		"bTipToeTurn",
		"bRunTurn",
		"bToShrykull",
		"bFromShrykull",
		"bToWell",
		"bWellRight",
		"bWellBallistic",
		"bWellBallisticRoll",
		"bRingPull",
		"bTrip",
		"bHitWallTrip",
		"bDrown",
		"bPortalExiting",
		"bPortalEntering",
		"bSkidToLeap",
		"bLandDamage",
		"bLandDamageGetUp",
		"bUsingTransport",
		"bWait",
		"bAngry",
		"bWhistle1",
		"bWhistle2",
		"bDuno",
		"bAllOYa",
		"bFollowMe",
		"bHello",
		"bReturnPulleyEnd",
		"bUsingGroundElevatorSteps",
		"bUsingSlopeElevatorSteps",
		"bChantDance",
		"bChatterBird",
		"bCSFinsihed",
		"bDeathDrop",
		"bShot",
		"bScrab",
		"bChoke",
		"bFalling",
		"bHangHop",
		"bLedgeInteractDone",
		"bHandstoneBegin",
		"bPotionDrink",
		"bShockedDeath"
	};

	/// <summary>
	/// Lists the same names in the same order as m_astrAnimatorFlags, so an enum value cast to int
	/// is the index of its matching string: bSwitchSpeed is 0 and picks "bSwitchSpeed". Any flag
	/// added, removed or moved must be changed in both places, or every later index will name the
	/// wrong animator parameter.
	/// </summary>
	public enum AnimatorFlags
	{
		bSwitchSpeed,
		bEndAnim,
		bRightHandHold,
		bLeftHandHold,
		bHandPull,
		bFlung,
		bMove,
		bLeap,
		bHop,
		bReachedJumpHangPosition,
		bRepeatLeap,
		bCrossfadeOppositeFoot,
		bFall,
		bLand,
		bLeft,
		bRollAfterLeap,
		bHitWall,
		bHitWallFall,
		bHitWallAccumulateDirection,
		bPushWall,
		bGetUp,
		bCrouching,
		bLevel,
		bRollHop,
		bRollBoost,
		bRollBegin,
		bSkipHoistAnim,
		bItem,
		bGamespeaking,
		bFartSound,
		bLaughSound,
		bZap,
		bZapSync,
		bShrykull,
		bChant,
		bWell,
		bParalysed,
		bShiver,
		bShake,
		bScold,
		bLookUp,
		bSleeping,
		bFromSlingGrab,
		bKnockOverBack,
		bClimbDown,
		bPossessed,
		bExitDoor,
		bSwitchOff,
		bSwitchOn,
		bExitMine,
		bButton,
		bPull,
		bTipToeTurn,
		bRunTurn,
		bToShrykull,
		bFromShrykull,
		bToWell,
		bWellRight,
		bWellBallistic,
		bWellBallisticRoll,
		bRingPull,
		bTrip,
		bHitWallTrip,
		bDrown,
		bPortalExiting,
		bPortalEntering,
		bSkidToLeap,
		bLandDamage,
		bLandDamageGetUp,
		bUsingTransport,
		bWait,
		bAngry,
		bWhistle1,
		bWhistle2,
		bDuno,
		bAllOYa,
		bFollowMe,
		bHello,
		bReturnPulleyEnd,
		bUsingGroundElevatorSteps,
		bUsingSlopeElevatorSteps,
		bChantDance,
		bChatterBird,
		bCSFinsihed,
		bDeathDrop,
		bShot,
		bScrab,
		bChoke,
		bFalling,
		bHangHop,
		bLedgeInteractDone,
		bHandstoneBegin,
		bPotionDrink,
		bShockedDeath
	}

	/// <summary>
	/// Public fields here and below are serialized by Unity, so their values come from the
	/// Inspector rather than from these declarations.
	/// </summary>
	private int hitshake = 0;
	private Vector3 originPosition;
	public float shake_decay;
	public float shake_intensity;
	/// <summary>
	/// Hand bone transforms assigned in the Inspector.
	/// </summary>
	public Transform m_LeftHand;
	public Transform m_RightHand;


	///////////////////////////////////////////////////////////////////////////////
	// Animation control

	// animation flags
	private bool m_bRepeatLeap = false;										// if set will turn bRepeatLeap flag on in animator
	private bool m_bCrossfadeOppositeFoot = false;							// if set will turn bCrossfadeOppositeFoot flag on in animator
	private bool m_bRollAfterLeap = false;
	/// <summary>
	/// Public so other components can read or set whether Abe is respawning.
	/// </summary>
	public bool m_bRespawning = false;
	private bool m_bFallImmune = false;

	/// <summary>
	/// Prefabs and instances used for the death orb and respawn effects.
	/// </summary>
	public GameObject m_cDeathOrbs;
	public DeathOrbsToBirds m_cDeathOrbsToBirds;
	public GameObject m_cDeathOrbsPrefab;
	public GameObject m_cRespawnGlowPrefab;
	public GameObject m_cRespawnAccumulatePrefab;

	// Pulley
	public bool m_bWillHangAbove = false;
	public BezierSplineGO m_cWillHangAboveStartSpline = null;

	// Chant
	private GameObject m_cChantParticles = null;
	/// <summary>
	/// Public range volume assigned in the Inspector.
	/// </summary>
	public OOBB m_cPossessionRange = null;

	// Hatch
	public Hatch m_cHatch = null;
	public bool m_bUsingHatch = false;

	// Game speak
	public GameObject m_cChantParticlePrefab = null;

	// Mine
	public Transform m_cMine = null;			// Mech::m_cMine

	//doors
	public Transform m_cDoor = null;				// Door::m_cDoor
	private Door newDoor;
	private SidewaysDoor m_sidewaysDoor = null;					// SidewaysDoor::m_SidewaysDoor
	private EntryPoint.IdName m_entrySidewaysDoor = EntryPoint.IdName.Invalid;
	private bool m_bAnimSidewaysDoor = false;

	// poles
	private RingPull m_cRingPull = null;							// RingPull::m_RingPull
	private RingPull m_cCurrentRingPull = null;

	private Transform m_cDispenser = null;
	/// <summary>
	/// Write-only: other components store the dispenser Abe is near, and nothing can read it back
	/// through this property.
	/// </summary>
	public Transform DispenserInRange
	{
		set { m_cDispenser = value; }
	}

	// pickup things
	private PickUp m_PickUpThis = null;
	public PickUp PickUpThis
	{
		get { return m_PickUpThis; }
		set { m_PickUpThis = value; }
	}
	/// <summary>
	/// Private but serialized, so the count shows in the Inspector; NumPickUps stores whatever
	/// value it is given, with no limit applied here.
	/// </summary>
	[SerializeField]
	private int m_NumPickUps;
	public DifficultyValuesInt m_cMaxNumPickups;
	public FloatingNumber m_cPickupAmmoCounter;
	public FloatingNumber m_cShrykullAmmoCounter;
	public int NumPickUps
	{
		get { return m_NumPickUps; }
		set { m_NumPickUps=value; }
	}

	// Mount Elum
	public Elum m_cElum = null;
	public float m_fMountElumRange;
	public AbeElum m_cAbeElum = null;

	// give life
	public MudokonNative m_cNative = null;

	// pull lever
	private Vector3 m_vecSlingShotTargetMatchPos = Vector3.zero;

	public float m_stoodThrowPower;
	public float m_crouchThrowPower;
	/// <summary>
	/// The setter also keeps the multiplier at one hundredth of the stored value: setting 20 gives
	/// 0.2, the same pair the two backing fields start with. Write through this property rather
	/// than the field so the two never drift apart.
	/// </summary>
	public float DropProjectileVelocityToInherit
	{
		get { return m_fDropProjectileVelocityToInherit; }
		set
		{
			m_fDropProjectileVelocityToInherit = value;
			m_fDropProjectileVelocityMultiplyer = m_fDropProjectileVelocityToInherit / 100f;
		}
	}
	private bool m_bCanDropPickUp;
	public float m_throwAngleUp;
	public float m_throwAngleDown;
	public float m_throwAngleForward;
	public float m_throwAngleBack;
	public float m_throwAngleCrouch;
	private ChantBirdRingContoller m_birdRingControl = null;

	private float m_fAnimatorSpeed = 1.0f;
	public float m_fLeapHangUpperSpeedMin = 0.9f;
	public float m_fLeapHangUpperSpeedMax = 1.1f;
	private float m_fDropProjectileVelocityToInherit = 20.0f;
	private float m_fDropProjectileVelocityMultiplyer = 0.2f;
	/// <summary>
	/// Each timer is taken from TimerManager when the component is constructed.
	/// </summary>
	private Timer m_cTimeUntilNextDropTimer = TimerManager.GetTimer();
	public float m_fTimeUntilNextDrop=3;
	public float m_fFallVelocityLeap = 10.0f;
	public float m_fVerticleFallVelocityLeap = -8.0f;
	public float m_fFallVelocityHop = 6.0f;
	public float m_fVerticleFallVelocityHop = -8.0f;
	private float m_fThrowAngleAnimator = 0.0f;									// Store the throw angle for the animation blend

	// Misc
	private float m_fCapsuleCentreOffset = 0.09f;								// Y offset of the centre point of character controller
	private float m_fCapsuleHeightStanding = 2f;								// Height of the capsule when standing
	private float m_fCapsuleHeightCrouching = 1f;								// Height of the capsule when crouching

	/// <summary>
	/// Distance along Elum's mount-point spline where the AbeElum is spawned; MountElum negates it
	/// when Elum faces left, so the default 0.2 becomes -0.2.
	/// </summary>
	public float m_fSpawnOffset = 0.2f;

	private bool m_bSneakToggled = false;

	// death by scrub
	public ScarMaterials m_cScarMaterials = null;
	public GameObject m_cScrubHat = null;

	// death by stone statue
	private AbeMessage m_cDeathMessage = null;

	/// <summary>
	/// NumItems comes last, so its value equals the number of real entries before it: None is 0,
	/// MountElum is 5 and NumItems is 6.
	/// </summary>
	public enum ExitState
	{
		None,
		Governor,
		Portal,
		Elum,
		Fall,
		MountElum,

		NumItems
	}
	/// <summary>
	/// Starts at None, meaning no exit is in progress.
	/// </summary>
	private ExitState m_eExitState = ExitState.None;

	private bool m_invulnerable = false;

	public bool m_bEnteringPortal = false;

	public Portal m_cPortal = null;

	private bool m_bIgnoreFloorCollisions;
	private bool m_bIgnoreWallCollisions;
	private bool m_bIgnoreTriggerCollisions;

	public bool m_bUsingTransport = false;

	public float FallInwardsMultiplier = 3.25f;		// when abe falls off of somthing quite a lot of his inherited velocity comes from his forward speed
	private Timer m_cBalisticWellExitTimer = TimerManager.GetTimer();
	public float m_fBalisticWellExitDelay = 0.5f;

	private float m_shrykullDelay = -1.0f;
	public bool m_bIsShrykull = false;

	public bool m_bIsChanting = false;
	public bool m_bJumpUninterruptable = false;
	private Timer m_cShrykullCountPulseTimer = TimerManager.GetTimer();
	public float m_fShrykullCountPulseTime = 5.0f;

	private int m_nThrowArcResolution = 50;
	/// <summary>
	/// One mask combining the wall, floor and projectile-collision layers, built once per instance
	/// for the throw arc checks.
	/// </summary>
	private int ThrowArcPhysicsMask = PhysicsMasks.CombinePhysicsMasks
	(
		PhysicsMasks.WallLayerMask,
		PhysicsMasks.FloorLayerMask,
		PhysicsMasks.ProjectileCollisionLayerMask
	);

	private int GravityEventAnim;			// event id to be sent when the animation has ended.

	public float m_fPostPossessionCutRange = 20.0f;

	/// <summary>
	/// Hashed once per class with Animator.StringToHash so state checks compare integers rather
	/// than strings. Each hash must match the name the Animator reports exactly; if a state or
	/// layer is renamed in the controller, the comparison just stops matching and no error is
	/// raised.
	/// </summary>
	private static int m_nIdleState = Animator.StringToHash("Base Layer.Idle");
	private static int m_nIdleSneakState = Animator.StringToHash("Base Layer.Idle Sneak");
	private static int m_nAimIdleState = Animator.StringToHash("Base Layer.Aim Idle");
	private static int m_nAimState = Animator.StringToHash("Base Layer.Aim");
	private static int m_nStoodThrowState = Animator.StringToHash("Base Layer.Stood Throw");
	private static int m_nTeeterState = Animator.StringToHash("Base Layer.Teeter");
	private static int m_nTurnState = Animator.StringToHash("Base Layer.Turn");
	private static int m_nSneakTurnState = Animator.StringToHash("Base Layer.Sneak Turn");
	private static int m_nMovementState = Animator.StringToHash("Base Layer.Movement");
	private static int m_nPushWallState = Animator.StringToHash("Base Layer.Push Wall");
	private static int m_nHitWallState = Animator.StringToHash("Base Layer.Hit Wall");
	private static int m_nHitWallFallState = Animator.StringToHash("Base Layer.Hit Wall Fall");
	private static int m_nHitWallGetUpState = Animator.StringToHash("Base Layer.Hit Wall Get Up");
	private static int m_nZapState = Animator.StringToHash("Base Layer.Zap");
	private static int m_nRollBoostState = Animator.StringToHash("Base Layer.Roll Boost");
	private static int m_nHitWallStartState = Animator.StringToHash("Base Layer.Hit Wall Start");
	private static int m_nHitWallFallAirState = Animator.StringToHash("Base Layer.Hit Wall Fall Air");
	private static int m_nHitWallLandState = Animator.StringToHash("Base Layer.Hit Wall Land");

	/// <summary>
	/// Hashes for the skid states.
	/// </summary>
	private static int m_nSkidStartState = Animator.StringToHash("Skid.Skid Start");
	private static int m_nSkidStartLeftState = Animator.StringToHash("Skid.Skid Start Left");
	private static int m_nSkidTurnState = Animator.StringToHash("Skid.Skid Turn");
	private static int m_nSkidStopState = Animator.StringToHash("Skid.Skid Stop");
	private static int m_nSkidStopLeftState = Animator.StringToHash("Skid.Skid Stop Left");
	private static int m_nSkidTurnLeftState = Animator.StringToHash("Skid.Skid Turn Left");
	private static int m_nSkidStopLeapState = Animator.StringToHash("Skid.Skid Stop Leap");
	private static int m_nSkidStopLeapLeftState = Animator.StringToHash("Skid.Skid Stop Leap Left");

	/// <summary>
	/// Hashes for the airborne states: leaps, hangs, hops, falls and landings.
	/// </summary>
	private static int m_nLeapHangRightState = Animator.StringToHash("Airborne.Leap Hang Right");
	private static int m_nLeapHangLeftState = Animator.StringToHash("Airborne.Leap Hang Left");
	private static int m_nLeapHangUpperRightState = Animator.StringToHash("Airborne.Leap Hang Upper Right");
	private static int m_nLeapHangUpperLeftState = Animator.StringToHash("Airborne.Leap Hang Upper Left");
	private static int m_nLeapHangLowerRightState = Animator.StringToHash("Airborne.Leap Hang Lower Right");
	private static int m_nLeapHangLowerLeftState = Animator.StringToHash("Airborne.Leap Hang Lower Left");
	private static int m_nHangState = Animator.StringToHash("Airborne.Hang");
	private static int m_nHoistState = Animator.StringToHash("Airborne.Hoist");
	private static int m_nJumpHangState = Animator.StringToHash("Airborne.Jump Hang");
	private static int m_nHopHangState = Animator.StringToHash("Airborne.Hop Hang");
	private static int m_nHopHangLowerState = Animator.StringToHash("Airborne.Hop Hang Lower");
	private static int m_nClimbDownState = Animator.StringToHash("Airborne.Climb Down");
	private static int m_nCrouchedClimbDownState = Animator.StringToHash("Crouched.Crouch Climb Down");
	private static int m_nFallHangState = Animator.StringToHash("Airborne.Fall Hang");
	private static int m_nLeapRightState = Animator.StringToHash("Airborne.Leap Right");
	private static int m_nLeapLeftState = Animator.StringToHash("Airborne.Leap Left");
	private static int m_nJumpState = Animator.StringToHash("Airborne.Jump");
	private static int m_nHopState = Animator.StringToHash("Airborne.Hop");
	private static int m_nHopFallState = Animator.StringToHash("Airborne.Hop Fall");
	private static int m_nFallState = Animator.StringToHash("Airborne.Fall");
	private static int m_nLeapFallRightState = Animator.StringToHash("Airborne.Leap Fall Right");
	private static int m_nLeapFallLeftState = Animator.StringToHash("Airborne.Leap Fall Left");
	private static int m_nLandStartState = Animator.StringToHash("Airborne.Land Start");
	private static int m_nLandRunState = Animator.StringToHash("Airborne.Land Run");
	private static int m_nLandState = Animator.StringToHash("Airborne.Land");
	private static int m_nLandDamageState = Animator.StringToHash("Airbone.Land Damage");
	private static int m_nLandDamageIdleState = Animator.StringToHash("Airbone.Land Damage Idle");
	private static int m_nLandDamageGetUpState = Animator.StringToHash("Airbone.Land Damage Get Up");

	/// <summary>
	/// Hashes for the crouched states, including roll, crouch hop and crouch throw.
	/// </summary>
	private static int m_nToCrouchState = Animator.StringToHash("Crouched.Crouch");
	private static int m_nCrouchedState = Animator.StringToHash("Crouched.Crouched");
	private static int m_nRollState = Animator.StringToHash("Crouched.Roll");
	private static int m_nCrouchedTurnState = Animator.StringToHash("Crouched.Crouched Turn");
	private static int m_nCrouchHopState = Animator.StringToHash("Crouched.Crouch Hop");
	private static int m_nCrouchHopReverseState = Animator.StringToHash("Crouched.Crouch Hop Reverse");
	private static int m_nCrouchAimState = Animator.StringToHash("Crouched.Crouch Aim");
	private static int m_nCrouchThrowState = Animator.StringToHash("Crouched.Crouch Throw");
	private static int m_nPickUpState = Animator.StringToHash("Crouched.Pick Up");
	private static int m_nMineInteractionState = Animator.StringToHash("Crouched.Mine Interaction");
	private static int m_nRollLeapState = Animator.StringToHash("Crouched.Roll To Leap");
	private static int m_nRollToRunState = Animator.StringToHash("Crouched.Roll To Run");
	private static int m_nFromCrouchState = Animator.StringToHash("Crouched.Stand");

	/// <summary>
	/// Hashes for interaction states (button, lever, pulley, well, ring pull, door, hatch), each
	/// usually split by the side Abe approaches from.
	/// </summary>
	private static int m_nToButtonLeftState = Animator.StringToHash("Button.To Button Left");
	private static int m_nToButtonRightState = Animator.StringToHash("Button.To Button Right");
	private static int m_nButtonIdleState = Animator.StringToHash("Button.Button Idle");
	private static int m_nFromButtonLeftState = Animator.StringToHash("Button.From Button Left");
	private static int m_nFromButtonRightState = Animator.StringToHash("Button.From Button Right");

	private static int m_nLeverRightState = Animator.StringToHash("Lever.Lever Right");
	private static int m_nLeverLeftState = Animator.StringToHash("Lever.Lever Left");

	private static int m_nToPulleyLeftState = Animator.StringToHash("Pulley.To Pulley Left");
	private static int m_nToPulleyRightState = Animator.StringToHash("Pulley.To Pulley Right");
	private static int m_nPulleyIdleLeftState = Animator.StringToHash("Pulley.Pulley Idle Left");
	private static int m_nPulleyIdleRightState = Animator.StringToHash("Pulley.Pulley Idle Right");
	private static int m_nPulleyUpState = Animator.StringToHash("Pulley.Pulley Up");
	private static int m_nPulleyDownState = Animator.StringToHash("Pulley.Pulley Down");
	private static int m_nFromPulleyLeftState = Animator.StringToHash("Pulley.From Pulley Left");
	private static int m_nFromPulleyRightState = Animator.StringToHash("Pulley.From Pulley Right");

	private static int m_nWellEnterLeftState = Animator.StringToHash("Well.Enter Left");
	private static int m_nWellEnterRightState = Animator.StringToHash("Well.Enter Right");
	private static int m_nWellExitLeftState = Animator.StringToHash("Well.Exit Left");
	private static int m_nWellExitRightState = Animator.StringToHash("Well.Exit Right");
	private static int m_nWellBallisticState = Animator.StringToHash("Well.Ballistic");
	private static int m_nWellBallisticRollState = Animator.StringToHash("Well.Ballistic Roll");

	private static int m_nRingPullState = Animator.StringToHash("Ring Pull.Ring Pull");

	private static int m_nToDoorLeftState = Animator.StringToHash("Door.To Door Left");
	private static int m_nToDoorRightState = Animator.StringToHash("Door.To Door Right");
	private static int m_nFromDoorLeftState = Animator.StringToHash("Door.From Door Left");
	private static int m_nFromDoorRightState = Animator.StringToHash("Door.From Door Right");

	private static int m_nHatchLeftState = Animator.StringToHash("Hatch.Hatch Left");
	private static int m_nHatchRightState = Animator.StringToHash("Hatch.Hatch Right");

	/// <summary>
	/// Standing gamespeak states, followed by their crouched counterparts.
	/// </summary>
	private static int m_nDunoLeftState = Animator.StringToHash("Gamespeak.Duno Left");
	private static int m_nDunoRightState = Animator.StringToHash("Gamespeak.Duno Right");
	private static int m_nHelloState = Animator.StringToHash("Gamespeak.Hello");
	private static int m_nFollowMeState = Animator.StringToHash("Gamespeak.Follow Me");
	private static int m_nWaitState = Animator.StringToHash("Gamespeak.Wait");
	private static int m_nAngryState = Animator.StringToHash("Gamespeak.Angry");
	private static int m_nWhistle1State = Animator.StringToHash("Gamespeak.Whistle1");
	private static int m_nWhistle2State = Animator.StringToHash("Gamespeak.Whistle2");
	private static int m_nAllOYaState = Animator.StringToHash("Gamespeak.AllOYa");
	private static int m_nFartState = Animator.StringToHash("Gamespeak.Fart");
	private static int m_nFartPuzzleState = Animator.StringToHash("Gamespeak.FartPuzzle");
	private static int m_nLaughState = Animator.StringToHash("Gamespeak.Laugh");
	private static int m_nChantState = Animator.StringToHash("Gamespeak.Chant");
	private static int m_nDunoLeftCrouchState = Animator.StringToHash("Crouch Gamespeak.Duno Left");
	private static int m_nDunoRightCrouchState = Animator.StringToHash("Crouch Gamespeak.Duno Right");
	private static int m_nHelloCrouchState = Animator.StringToHash("Crouch Gamespeak.Hello");
	private static int m_nFollowMeCrouchState = Animator.StringToHash("Crouch Gamespeak.Follow Me");
	private static int m_nWaitCrouchState = Animator.StringToHash("Crouch Gamespeak.Wait");
	private static int m_nAngryCrouchState = Animator.StringToHash("Crouch Gamespeak.Angry");
	private static int m_nWhistle1CrouchState = Animator.StringToHash("Crouch Gamespeak.Whistle1");
	private static int m_nWhistle2CrouchState = Animator.StringToHash("Crouch Gamespeak.Whistle2");
	private static int m_nAllOYaCrouchState = Animator.StringToHash("Crouch Gamespeak.AllOYa");
	private static int m_nFartCrouchState = Animator.StringToHash("Crouch Gamespeak.Fart");
	private static int m_nFartPuzzleCrouchState = Animator.StringToHash("Crouched.Fart Puzzle");
	private static int m_nLaughCrouchState = Animator.StringToHash("Crouch Gamespeak.Laugh");
	
	/// <summary>
	/// Shrykull transformation states, in both facing directions.
	/// </summary>
	private static int m_nToShrykullRightState = Animator.StringToHash("Shrykull.To Shrykull Right");
	private static int m_nFromShrykullRightState = Animator.StringToHash("Shrykull.From Shrykull Right");
	private static int m_nToShrykullLeftState = Animator.StringToHash("Shrykull.To Shrykull Left");
	private static int m_nFromShrykullLeftState = Animator.StringToHash("Shrykull.From Shrykull Left");

	/// <summary>
	/// Death states, each paired with the idle pose that holds after the fall.
	/// </summary>
	private static int m_nFallFloorState = Animator.StringToHash("Death Fall Floor.Fall Floor");
	private static int m_nFallFloorIdleState = Animator.StringToHash("Death Fall Floor.Fall Floor Idle");
	private static int m_nShotFrontState = Animator.StringToHash("Death Shot.Shot Front");
	private static int m_nShotFrontIdleState = Animator.StringToHash("Death Shot.Shot Front Idle");
	private static int m_nShotBackState = Animator.StringToHash("Death Shot.Shot Back");
	private static int m_nShotBackIdleState = Animator.StringToHash("Death Shot.Shot Back Idle");
	private static int m_nScrabFrontState = Animator.StringToHash("Death Scrab.Scrab Front");
	private static int m_nScrabFrontIdleState = Animator.StringToHash("Death Scrab.Scrab Front Idle");
	private static int m_nScrabBackState = Animator.StringToHash("Death Scrab.Scrab Back");
	private static int m_nScrabBackIdleState = Animator.StringToHash("Death Scrab.Scrab Back Idle");
	private static int m_nChokeState = Animator.StringToHash("Death Gas.Choke");
	private static int m_nChokeIdleState = Animator.StringToHash("Death Gas.Choke Idle");
	private static int m_nDeathZapState = Animator.StringToHash("Death Zap.Zap");

	/// <summary>
	/// Knock-down and get-up states for sling shots and explosions, forward and backward.
	/// </summary>
	private static int m_nSlingShotFallState = Animator.StringToHash("Sling Shot.Fall Back");
	private static int m_nSlingShotStandState = Animator.StringToHash("Sling Shot.Stand Up");
	private static int m_nSlingShotFallFrontState = Animator.StringToHash("Sling Shot.Fall Front");
	private static int m_nSlingShotStandFrontState = Animator.StringToHash("Sling Shot.Stand Up Front");

	private static int m_nExplosionFallForward = Animator.StringToHash("Explosion Fall.Fall Forward");
	private static int m_nExplosionFallBackward = Animator.StringToHash("Explosion Fall.Fall Backward");
	private static int m_nExplosionStandForward = Animator.StringToHash("Explosion Fall.Stand Forward");
	private static int m_nExplosionStandBackward = Animator.StringToHash("Explosion Fall.Stand Backward");


	/// <summary>
	/// Returns the chest bone's position when one is assigned, and falls back to the root transform
	/// otherwise, so code that aims at Abe still gets a point when no chest is set.
	/// </summary>
	public override Vector3 CentrePoint
	{
		get
		{
			if (m_Chest != null)
				return m_Chest.position;
			else
				return transform.position;
		}
	}

	////////////////////////////////////////////////////
	// Debug

	// Generic
	private bool m_bDebugLogAbe = false;

	// Wall Hitting
	private Character.States m_eLastState = 0;
	private bool m_bLastGravityEnabled = false;

	private Well m_wellFocus = null;
	private Well m_wellFallFocus = null;
	private Well m_wellInteract = null;
	private Vector3 m_wellReturnLocation = Vector3.zero;
	private float m_wellCheckDistance;
	private bool m_intialWellFacingRight = false;

	public bool m_bKnockedOver = false;

	private Ballistic m_cBallistic = null;			// used to specify what trajectory is being used in Well.Ballistic state

	private bool m_bOnPickup = false;

	// shrykull
	private Pulse m_shrykullPulse = null;
	public int m_nShrykullCharges = 0;

	private bool m_invulnerableExceptForDeathPlane = false;

	// Throw Arc Prediction
	private LineRenderer m_cThrowArcRenderer;

	private Collider m_cIgnoredCollider = null;		// Abe and the PullRopes

	//Well.Enter Stuff
	private bool m_bButtonRight = false;

	private bool m_bRespawnTriggered = false;
	private bool m_startedRight;

	// Gamespeak Messages
	private Character.States? m_eGamespeakAction = null;
	private bool m_bFartMessageSent = false;

	// abe elum
	private bool m_bMovementLocked = false;											// these are used after AbeElum has been dismounted, and the mudokon needs time to reacquire the controls
	private bool m_bJumpPressedDuringTransition = false;
	/// <summary>
	/// Holds the last value sent to the animator's fMountBlend parameter, so it can be read without
	/// querying the animator.
	/// </summary>
	private float m_fMountBlend = 0;
	public bool m_bSaveCheckpointWhenExitingPortal = false;

	/// <summary>
	/// Respawn effect objects; m_nRespawnBirds sets how many birds take part, 8 by default.
	/// </summary>
	private ChantBird[] m_acRespawnChantBirds;
	public int m_nRespawnBirds = 8;
	private ParticleSystem m_cRespawnAccumulateParticleSystem;
	private GameObject m_cRespawnAccumulate;
	private Transform m_shrykull;
	private Vector3 shrykullPos;
	private Quaternion shrykullRot;

	private bool m_bThrowCanceled = false;
	private Vector3 m_vecThrowPosition;

	private float fThrowAngle = 0.6f;

	private PickUp mPickUp;
	private int m_phase;
	private float m_fallTimer;
	private Quaternion m_startRotation;
	private Vector3 m_startPosition;
	private bool m_savedWellState;
	// The well whose state was saved on a fall-in; after a restore it is unknown and the current well is used.
	private Well m_savedWell;
	private bool m_fallenIntoWell;
	private float m_time;
	private float m_length;
	private Vector3 splineTangent;
	private float startYAngle;
	private float endYAngle;
	private Vector3 startRotation;
	private float m_fallTime = 0.5f;


	///////////////////////////////////////////////////////////////////////////////
	// Constants
	private const float m_fMovementMin = 0.0f;
	private const float m_fMovementMax = 1.0f;
	private const float m_fMovementOverdrive = 2.0f;
	private const float m_fSneakModifierSneak = 0.0f;
	private const float m_fSneakModifierWalk = 1.0f;
	private const float m_fSpeedMin = 0.0f;
	private const float m_fSpeedMax = 1.0f;

	private const float m_fMountElumOffset = 0.272f;		// animations offset from the pendulum - abe walks 100% normally on root motion, when mounting we want the same effect so we need this factor to make the MountBlend transition smooth


	///////////////////////////////////////////////////////////////////////////////
	// Other
	private const float m_MudDeathResponseCooldownTime = 3f;
	private const float m_SligDeathResponseCooldownTime = 2f;
	private float m_MudDeathResponseCooldown;
	private float m_SligDeathResponseCooldown;
	private float m_MudDeathResponseTrigger;
	private float m_SligDeathResponseTrigger;
	private bool m_bSneakModeSound;
	public MudokonSlave m_ClosestFacingMudokonSlave;
	public MudokonSlave m_ClosestNoneFacingMudokonSlave;
	public bool m_bWithinRangeOfFollower;

	private const float m_fRunRollDistance = 2.5f;


	///////////////////////////////////////////////////////////////////////////////
	// Methods

	private void CreateChantParticles()
	{
		// The effect offset is added in world space, so it is not mirrored when Abe turns.
		Vector3 vecPosition = transform.position;
		vecPosition += m_vecChantEffectPosition;

		// Instantiates only when no particles exist yet, so repeated calls keep a single effect.
		// Parenting it to Abe makes it follow him.
		if (m_cChantParticles == null)
		{
			m_cChantParticles = (GameObject)Instantiate(m_cChantParticlePrefab, vecPosition, Quaternion.identity);
			m_cChantParticles.transform.parent = transform;
		}
	}

	/// <summary>
	/// Sets m_bWithinRangeOfFollower when any follower is within fRange of Abe on the horizontal
	/// plane.
	/// </summary>
	void WithinRangeOfFollower(float fRange)
	{
		// Reset first so a result from an earlier call cannot linger; with no followers it stays
		// false.
		m_bWithinRangeOfFollower = false;
		for (int i = 0; i < Followers.Count; i++)
		{
			// Each follower is moved to Abe's height, so only horizontal distance counts and
			// height differences are ignored.
			Vector3 temp = new Vector3(Followers[i].position.x, transform.position.y, Followers[i].position.z);

			// Squared lengths are compared to skip a square root. With fRange 3 the limit is 9, so
			// a follower 2 units off on both x and z (8) is in range. The loop stops at the first
			// match.
			if ((transform.position - temp).sqrMagnitude < fRange * fRange)
			{
				m_bWithinRangeOfFollower = true;
				break;
			}
		}
	}

	/// <summary>
	/// True when any active chant suppressor's effect range contains Abe's position. Inactive
	/// suppressors are skipped even if Abe is inside them, and an empty list gives false.
	/// </summary>
	public bool WillBeZapped()
	{
		List<ChantSuppressor> list = ChantSuppressor.m_lstChantSuppressors;

		for (int i = 0; i < list.Count; i++)
		{
			if (list[i].Active)
			{
				if (list[i].m_cEffectRange.Contains(transform.position))
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Posts both a plain and a suspicious noise event at Abe's transform, so listeners for either
	/// event react to the hatch.
	/// </summary>
	private void AbeHatchNoise()
	{
		EventEar.GetInstance().PostEvent(EventEar.Event.Noise, transform);
		EventEar.GetInstance().PostEvent(EventEar.Event.SuspiciousNoise, transform);
	}

	/// <summary>
	/// Signed distance along the spline between Abe and Elum's mount point. With Abe at 12.5 and
	/// the mount point at 12.0 the blend is 0.5; being on the other side flips the sign.
	/// </summary>
	void SetMountBlend()
	{
		float fMountBlend = SmartSplineController.m_position.DistanceFromStart - m_cElum.m_cMountPointController.m_position.DistanceFromStart;
		SetAnimatorMountBlend(fMountBlend);
	}

	/// <summary>
	/// Stores the value and pushes it to the animator; always go through here so the stored copy
	/// and the animator parameter stay equal.
	/// </summary>
	public void SetAnimatorMountBlend(float fMountBlend)
	{
		m_fMountBlend = fMountBlend;
		m_cAnimator.SetFloat("fMountBlend", fMountBlend);
	}

	/// <summary>
	/// Order matters: Elum is told first, and the blend is set before entering AbeMount, so the
	/// mount state starts with the current offset.
	/// </summary>
	private void GoToElum()
	{
		m_cElum.BeingMounted();
		SetMountBlend();
		SetState(JAWStateMachine.SMStates.AbeMount, false, false);
	}

	/// <summary>
	/// Builds the combined AbeElum at the spawn point, gives it the player role and Abe's health,
	/// and parks Abe hidden in an empty state until DismountElum.
	/// </summary>
	public void CreateAbeElum(Vector3 vecSpawnPoint)
	{
		// Garbage collection runs before the new object is instantiated.
		App.getInstance().GarbageCollect();
		// Only x and z come from the argument; y becomes Abe's feet plus half the controller
		// height. With Abe at y 4 and a height of 2, the spawn y is 5.
		vecSpawnPoint.y = transform.position.y + (m_cCharacterController.height * 0.5f);
		// Takes its facing from Elum's spline controller, not from Abe.
		GameObject ae = (GameObject)Instantiate(GameSettings.getInstance().m_cAbeElumPrefab, vecSpawnPoint, m_cElum.SmartSplineController.Rotation);
		m_cAbeElum = ae.GetComponent<AbeElum>();
		// A fresh save ID keeps the new object from being saved over another one.
		m_cAbeElum.m_savable.ID = Savable.generateNewSaveID();
		// Put on the same spline Abe is following.
		m_cAbeElum.SmartSplineController.Attach(m_cSmartSplineController.BezierSplineGO, false, false);
		App.getInstance().SetPlayer(m_cAbeElum, true);
		// Health moves to AbeElum here and is copied back in DismountElum.
		m_cAbeElum.m_nHealth = m_nHealth;

		m_cElum.Mounted();

		// Abe's state machine is reset to the empty state so none of his own states run while he
		// is mounted.
		ReInitStateMachine(JAWStateMachine.SMStates.AbeEmpty);
		hidden = true;							// need to be active for the smartSplineController to follow it, but hide the character
		// Turned off so the hidden Abe does not fall; DismountElum turns it back on.
		GravityEnabled = false;

		m_cAbeElum.Animator.Update(0);			// to make sure that the animator has entered its Idle state before we go into SMStates.AbeElumMount

		// update messager
		for (int i = 0; i < Slig.m_sligs.Count; i++)
		{
			// Every slig is repointed at AbeElum; DismountElum points them back at Abe.
			Slig.m_sligs[i].SetAbeElumAsTarget();
		}
	}

	/// <summary>
	/// Chooses a spawn point ahead of Elum's mount point in the direction Elum faces, then builds
	/// the AbeElum there.
	/// </summary>
	private void MountElum()
	{
		Vector3 vecSpawnPoint = Vector3.zero;
		
		// The offset sign follows Elum's facing.
		if (m_cElum.FacingRight)
		{
			vecSpawnPoint = m_cElum.m_cMountPointController.CalculatePointAlongSpline(m_fSpawnOffset);
		}
		else
		{
			vecSpawnPoint = m_cElum.m_cMountPointController.CalculatePointAlongSpline(-m_fSpawnOffset);
		}

		CreateAbeElum(vecSpawnPoint);

		
		// Abe's own spirit ring is destroyed. On dismount a ring is created again only when the
		// AbeElum reports having one.
		if(hasSpiritRing)
		{
			DestroySpiritRing();
		}
		
	}

	/// <summary>
	/// Makes Abe the player again at the AbeElum's root. It restores his facing, floor height,
	/// health and spirit ring, and either puts him on an elevator or repoints the sligs at him.
	/// </summary>
	public void DismountElum()
	{
		// Clears any queued states so nothing queued before mounting runs after the dismount.
		ClearStateQueue();

		hidden = false;
		App.getInstance().SetPlayer(this, true);

		// Teleporting to the HOT spot
		Teleport(m_cAbeElum.m_cAbeRoot, true, false, false);
		// Copies AbeElum's rotation so Abe keeps facing the same way.
		transform.rotation = m_cAbeElum.transform.rotation;

		// updating spline
		SmartSplineController.EvaluateDirection();					// need to check which way he's facing
		SmartSplineController.Search(false, false, false, false);	// find the highest part of the hill by looking up the spline - we want to walk forwards when we dismount
		// Takes the spline position for x and z; y is replaced by the floor height found below.
		Vector3 vecPos = SmartSplineController.Position;
		RaycastHit hit;
		// Casts straight down from the chest, for up to one controller height, against floor
		// layers only.
		Physics.Raycast(CentrePoint, -Vector3.up, out hit, m_cCharacterController.height, PhysicsMasks.FloorLayerMask);
		vecPos.y = hit.point.y;

		m_vecMatchTargetRootPosition = vecPos;		// we want our velocity gained from the MatchTarget to be added onto our velocity gained from walking, but we have to wait until we have landed first

		// abe stats
		m_nHealth = m_cAbeElum.m_nHealth;
		m_cElum.Dismounted();

		// Undoes the gravity change made in CreateAbeElum.
		GravityEnabled = true;

		if (m_cAbeElum.hasSpiritRing)
		{
			CreateSpiritRing();
		}

		// Any pending spirit ring transfer is handed from AbeElum to Abe.
		if (m_cAbeElum.m_cSpiritRingTransfer != null)
		{
			m_cAbeElum.TransferSpiritRingTransfer(this);
		}

		// determine if abe should ride the elevator he has dismounted onto
		if (m_cAbeElum.m_cDismountToElevator != null)
		{
			// The elevator floor collider is what both probes below must hit.
			Collider cElevator = m_cAbeElum.m_cDismountToElevator.GetComponent<Elevator>().m_cFloorCollider.collider;

			// Probes sit one controller radius ahead of and behind Elum's spline position, raised
			// to its mid-height. With a radius of 0.5, Elum at y 3 and a height of 2, they sit 0.5
			// either way along the spline at y 4 and each cast 2 down.
			Vector3 vecFrontRay = m_cElum.SmartSplineController.CalculatePointAlongSpline(m_cElum.CharacterController.radius);
			Vector3 vecBackRay = m_cElum.SmartSplineController.CalculatePointAlongSpline(-m_cElum.CharacterController.radius);
			vecFrontRay.y = vecBackRay.y = m_cElum.transform.position.y + (m_cElum.CharacterController.height * 0.5f);

			RaycastHit cFrontHit;
			RaycastHit cBackHit;

			// Both probes must hit a floor.
			if (Physics.Raycast(vecFrontRay, -Vector3.up, out cFrontHit, m_cElum.CharacterController.height, PhysicsMasks.FloorLayerMask) &&
				Physics.Raycast(vecBackRay, -Vector3.up, out cBackHit, m_cElum.CharacterController.height, PhysicsMasks.FloorLayerMask))
			{
				// Both must hit the elevator's own collider, so an Elum straddling the elevator's
				// edge does not count as being on it.
				if (cFrontHit.collider == cElevator && cBackHit.collider == cElevator)
				{
					// Goes to the elevator and returns early, so the slig repointing and the
					// garbage collection below do not run on this path.
					m_cElevator = m_cAbeElum.m_cDismountToElevator;
					GoToElevator(true);
					return;
				}
			}
		}

		// update messager
		for (int i = 0; i < Slig.m_sligs.Count; i++)
		{
			// Repoints every slig at Abe, undoing what CreateAbeElum did.
			Slig.m_sligs[i].SetAbeAsTarget();
		}

		// Garbage collection runs once the dismount is done.
		App.getInstance().GarbageCollect();
	}
}
