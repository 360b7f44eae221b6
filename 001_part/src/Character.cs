/*
 * Holds the per-character state of the partial Character class, which derives from JAWStateDriven:
 * switches and counters for time-slicing off-screen or idle characters, plus movement, falling,
 * IK, ragdoll, elevator and follower data, exposed mainly as fields and thin properties. Several
 * properties do more than store a value: the animator setters push parameters to the Animator,
 * hidden toggles the renderers and the shadow projector, GravityEnabled rewrites the grounded and
 * falling flags, and Position, SmartSplineController and GetTransform switch to the ragdoll once
 * one exists. IsCentredOnElevator and IsFacingElevator first need a lift hit transform on this
 * character or on App.Player, then ask GetElevatorCentre for the elevator floor centre at this
 * character's height. SafeToStopMoving probes the floor ahead of and behind the character along
 * its spline.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(SmartSplineController))]
[RequireComponent(typeof(CharacterController))]
public partial class Character : JAWStateDriven
{
	#region Time Slice Internal Constants
	
	/// <summary>
	/// Wait times in seconds for the time-slice logic that runs when a character leaves the screen
	/// or may come back onto it.
	/// </summary>
	private const float TIME_SLICE_OFFSCREEN_WAIT = 1.4f;
	private const float TIME_SLICE_CAN_GET_ONSCREEN_WAIT = 0.8f;
	private const float TIME_RESET_FOR_ON_SCREEN_NO_MOVEMENT = 0.6f; // Normalized time since it will be incremented with Time.deltaTime and 1.0f is 1 second
	/// <summary>
	/// A frame count that goes with the time above.
	/// </summary>
	private const int   TIME_COUNT_FOR_ON_SCREEN_NO_MOVEMENT = 30;
	            
	private const float TIME_SLICED_NON_PRECISE_DECISION_TIME_OUT = 0.6f; // Tweekable value
	
	private const float TIME_SLICE_FAR_FREE_SCREEN_OFFSET = 2.0f;
	
	private const float TIME_SLICE_EFFECTS_FAR_OFF_SCREEN_OFFSETX = 2.5f;
	private const float TIME_SLICE_EFFECTS_FAR_OFF_SCREEN_OFFSETY = 5.0f;
	
	const float TIME_SLICE_ONSCREEN_UPDATE_FAR_DELAY  = 0.8f;
	const int TIME_SLICE_ONSCREEN_UPDATE_RANGE_INCREMENT_DIVISOR = 8;
	#endregion

	/// <summary>
	/// These const switches are fixed at compile time, so any branch they guard is in or out for
	/// every character. The public m_b...Enable fields further down can be changed per instance in
	/// the Inspector instead.
	/// </summary>
	const bool TIME_SLICE_DEBUG_LOG_ENABLE = false;
	
	const bool TIME_SLICE_OFF_SCREEN_ANIMATION_SPEED                     = false;
	
	const bool TIME_SLICE_STATE_NON_PRECISE_DECISION_ENABLE              = true;
	const bool TIME_SLICE_STATE_FAR_OFF_SCREEN_ENABLE                    = true;
	const bool TIME_SLICE_RESIZE_HEARING_OFF_SCREEN                      = false;
	const bool TIME_SLICE_RESIZE_HEARING_ON_SCREEN                       = false;
	
	/// <summary>
	/// Vertical slack, in world units, allowed when comparing a character's height with a floor.
	/// </summary>
	protected const float m_fFloorTolerance = 0.2f;
	private const float m_fInitialPositionTolerance = 0.1f;
	private const float m_fLeavingPatrolZoneTolerance = 0.1f;
	
	// Time Slice Serialized
	public bool m_bTimeSliceCustomLevelAtUpdateFlag = false;
	public bool m_bTimeSliceLastScreenOnOffEdgeDetect = false;
	public bool m_bTimeSliceOffscreenFlag = false;
	/// <summary>
	/// Accumulates Time.deltaTime while the character is off screen, so it is measured in seconds.
	/// </summary>
	private float m_nTimeSliceOffscreenAccumDeltaTime = 0.0f; // Accumalative
	public int m_nTmeSliceOffscreenCount = 0;
	
	public bool m_bTimeSliceOnScreenNoMovementFlag = false;
	public bool m_bTimeSliceOnScreenNoMovementTracking = false;
	/// <summary>
	/// Accumulated time for the on-screen no-movement check, compared against the normalised reset
	/// time above.
	/// </summary>
	public float m_nTimeSliceOnScreenNoMovementAccumTime = 0.0f; // Accumalative
	/// <summary>
	/// Position stored for comparison on a later frame to decide whether the character has stood
	/// still.
	/// </summary>
	public Vector3 m_vecTimeSliceOnScreenNoMovementLastPosition = Vector3.zero;
	public int m_nTimeSliceOnScreenNoMovementAccumCount = 0;
	
	public TimeSliceAnimationPauseState m_eTimeSliceOffscreenAnimationPauseState = TimeSliceAnimationPauseState.TIME_SLICE_ANIMATION_PAUSE_STATE_UNKNOWN;
	public JAWStateMachine.SMStates m_eTimeSliceAnimationLastAnimationSMState;
	/// <summary>
	/// Starts at -1, outside the range of valid state indices, so the first stored state always
	/// reads as a change.
	/// </summary>
	public int m_nTimeSliceAnimationLastAnimationSMStateInt = -1;
	
#region add anim pause check of VS_Init to ignore the state change
public int m_nTimeSliceAnimationPauseCount                               = 0;
#endregion
	public bool m_bTimeSliceNonPreciseDecisionFlag = false;
	public float m_fTimeSliceNonPreciseDecisionAccumTime = 0.0f;
	public int m_nTimeSliceNonPreciseDecisionCount = 0;

	public bool m_bTimeSliceFarOffScreenFreezeFlag = false;
	public int m_bTimeSliceFarOffScreenFreezeCount = 0;
	
	public bool m_bTimeSliceEffectsFarOffScreenFlag = false;
	
	public bool m_bTimeSliceOnscreenUpdateFlag = false;
	public float m_bTimeSliceOnscreenUpdateTime = 0.0f;
	public bool m_bCloseToOnScreenFlag = false;
	
	public bool m_bTimeSliceDebugLogEnable = false;
	
	public bool m_bMusicEventDebugLogEnable = false;
	
	public bool m_bDebugLogSligDeadEnable = false;
	
	public bool m_bTimeSliceCustomLevelAtUpdateEnable = false;
	
	/// <summary>
	/// Public Inspector switches that work per instance, unlike the const switches above.
	/// </summary>
	public bool m_bTimeSliceResizeHearingBoundsOffScreenEnable = true;
	public bool m_bTimeSliceResizeHearingBoundsOnScreenEnable  = true;
	
	public bool m_bTimeSliceOffscreenAnimationEnable = true;
	public bool m_bTimeSliceStateNonPreciseDecisionEnable  = true;
	
	public bool m_bTimeSliceFarOffScreenFreezeEnable = true;
	
	public bool m_bTimeSliceOnscreenUpdateEnable = true;
	
	public bool m_bTimeSliceDisableJAWOnInactiveSpline = false;
	
	private bool m_bTimeSliceDetectActiveBounds = true;
	
	public bool m_bOffscreenVisorScannerOptimization = true;
	public bool m_bOffscreenSleepZsOptimization = true;
	public bool m_bTimeSliceLastScreenOnOffEdgeDetectEnable = true;
	
	public bool m_bWillFall = true;
	public bool m_bDeactivateWhenOffScreen = true;
	
	public bool m_bDiedFromDeathPlane = false;
	public DeathPlaneEvent m_cDeathPlaneEffect = null;
	
	protected Vector3 m_vecDeathZapPosition = Vector3.zero;
	
	#region Movement
	protected float m_fMovementAnimator;
	protected float m_fSpeedAnimator;
	protected float m_fSneakModifierAnimator;
	protected bool m_bResizeCharacterControllerSizeFromCurve = true;
	#endregion
	
	#region Running States
	/// <summary>
	/// Position stored at the end of a frame; PositionLastFrame exposes it read-only.
	/// </summary>
	protected Vector3 m_vecPositionLastFrame;
	protected float m_fDistanceMovedWhileRunning;
	protected bool m_bClearDistanceMovedWhileRunning = true;
	#endregion

	#region Falling States
	protected float m_fFreefallTime; // Time spent falling through the air
	protected float m_fAirResistanceTime; // Time air resistance has started to take effect
	
	public float m_fInitialVelocity;

	private Vector3 m_vecFreefallPosition; // The position of the character when it starts falling
	private Vector3 m_vecAirResistancePosition; // The position of a character when air resistance starts being applied
	private float m_fFreefallDistance; // The current distance the character has fallen since it initially started falling

	/// <summary>
	/// Two totals, one for the current fall and one kept from the last fall.
	/// </summary>
	public float m_fFreefallDistanceTotal = 0.0f;
	public float m_fFreefallDistanceTotalLastFall = 0.0f;
    public Vector3 m_vecFallForwardVelocity = Vector3.zero;
	#endregion
	
	#region Locomotion
	private float m_fMotionSpeed;
	private Vector3 m_motionVelocity;
	#endregion
	
	private bool m_bInCover;
	public CoverZone m_cCoverZone;
	
	private bool m_bInShadow;
	public ShadowZone m_cShadowZone;
	
	#region Elevators
	protected Transform m_cElevator;
	protected Transform m_CargoElevator;
	#endregion
	
	#region Foot and Hand IK
	protected bool m_bIKPositionLeftHandEnabled;
	protected bool m_bIKPositionRightHandEnabled;
	protected bool m_bIKPositionLeftFootEnabled;
	protected bool m_bIKPositionRightFootEnabled;

	protected bool m_bIKRotationLeftHandEnabled;
	protected bool m_bIKRotationRightHandEnabled;
	protected bool m_bIKRotationLeftFootEnabled;
	protected bool m_bIKRotationRightFootEnabled;
	
	protected float m_fIKPositionWeightLeftHand;
	protected float m_fIKPositionWeightRightHand;
	protected float m_fIKPositionWeightLeftFoot;
	protected float m_fIKPositionWeightRightFoot;
	
	protected float m_fIKRotationWeightLeftHand;
	protected float m_fIKRotationWeightRightHand;
	protected float m_fIKRotationWeightLeftFoot;
	protected float m_fIKRotationWeightRightFoot;
	
	protected Transform m_cIKGoalLeftHand;
	protected Transform m_cIKGoalRightHand;
	protected Transform m_cIKGoalLeftFoot;
	protected Transform m_cIKGoalRightFoot;
	
	protected bool m_bIKEnabled;
	
	private float m_fIKOnWeightIncrement;
	private float m_fIKOffWeightIncrement;
	private float m_fIKWeight;
	
	/// <summary>
	/// The four normalised times below run from 0 at the start of the animation to 1 at its end.
	/// </summary>
	protected float m_fIKOnNormalisedTime; // The normalised animation time at which the weight will have returned to 1
	protected float m_fIKOffNormalisedTime; // The normalised animation time at which the weight will have returned to 0
	
	protected float m_fIKOnBlendStartNormalisedTime; // The normalised animation time at which the weight will start to be heading towards 1
	protected float m_fIKOffBlendFinishNormalisedTime; // The normalised animation time at lower part of body will have blend back to normal motion
	protected float m_fIKNormalisedTime; // The current normalised animation time
	private int m_nIKTargetState;
	
	/*     Left    CH     Right         */
	public enum Foot
	{
		/// <summary>
		/// Left and Right have opposite signs and Both sits between them at zero, following the
		/// layout in the comment above.
		/// </summary>
		Left = -1,
		Both =  0,
		Right =  1,
	};
	
	public enum Hand
	{
		Left = -1,
		Right =  1,
	};
	
	protected Foot m_eFootDown;
	protected Hand m_eHandUp;
	#endregion
	
	#region Fading Blob Shadow
	/// <summary>
	/// Ranges in world units, one per obstacle type, for the obstacle checks around the blob
	/// shadow.
	/// </summary>
	private float m_fObstacleCheckRangeElectricGate = 2.5f;
	private float m_fObstacleCheckRangeProximityMine = 1.5f;
	private float m_fObstacleCheckRangeTrapdoor = 1.0f;
	private float m_fObstacleCheckRangeGrinder  = 2.0f;
	
	/// <summary>
	/// Static, so the floor and pick-up layers are combined into one mask once for the whole class
	/// and shared by every character.
	/// </summary>
	private static int PhysicsMasksFloorPickUp = PhysicsMasks.CombinePhysicsMasks(new int[] { 
		PhysicsMasks.FloorLayerMask, PhysicsMasks.PickUpLayerMask } 
	);
	#endregion
	
	#region Falling/Flying
	public bool m_bFalling;
	protected bool m_bHitSides;
	protected bool m_bHitAbove;
	protected bool m_bHitBelow;
	
	/// <summary>
	/// Projector casting the character's shadow; DisableShadow, EnableShadow and the hidden setter
	/// all do nothing to it when it is null.
	/// </summary>
	private Projector m_cCharacterShadow;
	protected GameObject m_oBlobShadowGO;
	public CollisionMaterial.eMaterialType m_currentFloorMaterial;
	
	public bool m_beesAttacking = false;
	#endregion
	
	#region Patrol Points
	protected BezierSplineGO m_cPatrolZoneSpline;
	#endregion
	protected BezierSplineGO m_cInitialSpline;
	protected BezierSplineGO.Position m_cInitialSplinePosition;
	protected bool m_bInitialFacingRight;
	private Vector3 m_vecStartPosition;
	
	#region Jump Pads
	protected JumpPad m_cJumpPad;
	
	public enum JumpPadEdge
	{
		Left,
		Right,
		None
	}
	
	public JumpPadEdge m_eJumpPadEdge;
	#endregion
	
	protected Door m_cCurDoor;

	public Door ConnectingDoor;
	
	private bool m_hidden = false;
	private bool m_bPausedAnimator = false;
	
	protected bool m_bRunning;
	protected bool m_bSneaking;
	protected bool m_bMustReleaseSneakHold = false;
	
	public bool m_bCrouching;
	
	/*Electric Gate*/
	protected bool m_bJumpFallCheck;
	public bool m_bOnGround;
		
	protected bool m_bPauseCharacterSounds;
	
	public bool m_bFellThroughTrapdoor;
	
	#region Position info
	/// <summary>
	/// Positions of a character's reference points, each with a Moved flag, together with the
	/// spline and spline position they belong to.
	/// </summary>
	public struct PositionInfo
	{
		public Vector3 b2HeadCenter;
		public bool b2HeadCenterMoved;
		public Vector3 b2Center;
		public bool b2CenterMoved;
		public Vector3 b2FootCenter;
		public bool b2FootCenterMoved;
		
		public bool position1Moved;
		public Vector3 position1;
		public bool position2Moved;
		public Vector3 position2;	
		public bool positionMoved;
		public Vector3 position;

		public BezierSplineGO cBezierSplineGO;
		public BezierSplineGO.Position sPosition;
		
		/// <summary>
		/// Every Moved flag copies bSync, so the default call marks all points as moved, while
		/// passing false marks none. All positions start at the origin.
		/// </summary>
		public PositionInfo( bool bSync=true )
		{
			// Two Legged Position points
			b2HeadCenter    = Vector3.zero;
			b2HeadCenterMoved = bSync == true;
			
			b2Center        = Vector3.zero;
			b2CenterMoved = bSync == true;
			
			b2FootCenter    = Vector3.zero;
			b2FootCenterMoved = bSync == true;
			
			// One Legged Position points
			position1       = Vector3.zero;
			position1Moved  = bSync == true;
			position2       = Vector3.zero;
			position2Moved  = bSync == true;
			
			// Transform update
			position        = Vector3.zero;
			positionMoved   = bSync == true;
		}
	};
	
	public PositionInfo m_sPositionInfoLastFrame;
	#endregion
	
	#region Controllers
	
	protected SmartSplineController m_cSmartSplineController;
	
	protected CharacterController m_cCharacterController;
	#endregion
	
	protected Types m_eType;
	
	public enum Types
	{
		/// <summary>
		/// The sequential members take the values 0 to 12, all below 1 &lt;&lt; 4, so none of them
		/// equals one of the single-bit members below.
		/// </summary>
		AbeType,
		Oddballs,
		MeechType,
		MotionDetectorType,
		FleechType,
		VillagerType,
		KillerType,
		VisibilityTriggerType,
		LiftType,
		MinigunType,
		TurretPodType,
		FootSwitchType,
		BombType,

		// Each of these is one bit, as the masks of these types (Bees, PortalDeactivator,
		// SoundTrigger, SmartSplineController) test them with &.
		Abe = 1 << 4,
		AbeElum = 1 << 5,
		Elum = 1 << 6,
		MudokonNative = 1 << 7,
		MudokonSlave = 1 << 8,
		Paramite = 1 << 9,
		Scrab = 1 << 10,
		Shrykull = 1 << 11,
		Slig = 1 << 12,
		Slog = 1 << 13
	}

	
	public SkinnedMeshRenderer[] m_acSkinnedMeshRenderer;
	public Renderer[] m_acRenderers;
	
	#region Attacking
	public CharacterAttackTrigger m_cCharacterAttackTrigger;
	public DifficultyValuesInt m_cDamagePerHit;
	public DifficultyValuesInt m_cDamagePerHitMax;
	#endregion
	public float m_fRunThreshold;
	
	#region Damage
	public DifficultyValuesFloat m_cFallDamageStartRange;
	public DifficultyValuesFloat m_cFallDamageDeathRange;
	
	protected float m_fFallDamageZone;
	protected float m_fFallHealthRange;
	
	/// <summary>
	/// Static, so one gravity value is shared by all characters. CharacterGravity reads .Value,
	/// which throws InvalidOperationException while the field is still null.
	/// </summary>
	private static float? m_fCharacterGravity = null;
	#endregion
	
	public int m_nHealth = 100;
	/// <summary>
	/// Transforms listed here are the sources this character should take no damage from.
	/// </summary>
	public List<Transform> m_lstIgnoreDamageFrom = new List<Transform>();
	
	public bool m_bCanBeShotBySlig = true;
	
	private float m_fHeight;
	private float m_fRadius;
	
	private float m_fInitialShadowLuminance;
	private float fLastShadowLuminance = 1.0f;
	protected float fShadowLuminance = 1.0f;
	
	// Used for adjusting platform so that animations line up
	protected float m_fHeightOffset;
	
	// Elevators
	protected CargoElevator m_cCargoElevator;
	
	// Shrivel
	protected bool m_bShrivel;
	
    // When shrivelling gibs flag
    public Transform m_cGibs;
    private bool m_bSpawningGibs;
	
	#region Zap
	public Transform m_cZapParticle;
	#endregion
	#region Disintegrate Effect
	public Transform m_cShrykullDeathParticle;
	public GameObject m_cGunshotBlood;
	
	public Transform m_Chest;
	#endregion
		
	[SerializeField]
	protected Transform m_ragdoll;
	public Transform m_instantiatedRagdoll;
	public CharacterRagdoll m_cCharacterRagdoll;
	protected GenericRagdollMask m_cGenericRagdollMask;
	
	//freefall
	bool m_bRagdoll = false;
	
	public Transform m_leftFoot;
	public Transform m_rightFoot;
	protected Transform m_currentFootDown;

	public Transform m_startParent;
	
	protected bool m_bPlayingBeeAttackSound;
	
	#region Patrol Zone
	public BezierSplineGO m_cStageEnterMarkerSpline;
	public int m_nStageEnterMarkerIndex;
	#endregion

	#region Lift
	public Vector3 mLastLiftPosition;
	public Transform m_cLiftHitTransform;
	Vector3 ColliderHitNormal;
	
	public Transform m_cFloorTransform;
	public Vector3 m_vecColliderHitWallPoint;
	#endregion
	
	protected bool m_bRagdollZapped;

    #region Upper body control
    protected UpperBodyControl m_cUpperBodyControl;

	protected ElectricGate m_cDeathZapElectricGate;
	#endregion
	
    /// <summary>
    /// Maps Animator state hashes to the state machine's states.
    /// </summary>
    protected Dictionary<int, JAWStateMachine.SMStates> m_dictStateHashes;
	
	#region Followers  
    public enum PositionInFollowerList
    {
        Leader,
        Middle,
        End
    }
    
    public PositionInFollowerList m_ePositionInFollowerList;
	
	protected Transform m_cFollowTarget;
	protected Transform m_cLookAtTarget;
	#endregion
	
	protected bool m_bAtInitialPosition;
	
	#region JAWMatch
	bool m_bJAWMatchActive;
	
	public enum JAWMatchTarget
	{
		Up,
		Down,
		Side60,
		Side40,
		None,
		LeftHand,
		RightHand,
		InterpolatedHands,
		LeftFoot,
		RightFoot,
		InterpolatedFeet
	}
	private JAWMatchTarget m_eJAWMatchTarget;
	#endregion
	
	#region Ragdoll
	/// <summary>
	/// Nullable, so null means there is no pending impulse or blood splatter rotation, and the
	/// value is kept separate from a zero vector.
	/// </summary>
	private Vector3? m_vecImpusleToApplyToRagdoll;
	private Quaternion? m_quatGenerateBloodSplatterWithRoation;
	protected bool m_bJAWTMActive;
	protected float m_fJAWTMScale = 1.0f;
	protected bool m_bMustBeDeadToRagdoll = true;
	#endregion
	
	#region Debug
	public float fJumpAdjustment;
	public float fJumpDistance;
	public RaycastHit cLandUnadjustedHit;
	public Vector3 vecLandUnadjustedPosition;
	public bool bLandBackHit;
	private bool bLandUnadjustedHit;
	#endregion
	
	private List<GameObject> m_lstBloodSplatters = new List<GameObject>();
	/// <summary>
	/// Static list shared by every Character instance.
	/// </summary>
	public static List<Character> m_lstCharacter = new List<Character>();

	public float m_fTeeterRange = 0.5f;
	
    #region State
    protected States m_eState;
	
    public States State
    {
        get { return m_eState; }
        set { m_eState = value; }
    }
    #endregion
				
	public bool CanKill
	{
		get 
		{
			// True only when an attack trigger exists and its GameObject is active in the
			// hierarchy. An inactive parent makes this false even after the setter has activated
			// the trigger itself.
			if( m_cCharacterAttackTrigger != null && m_cCharacterAttackTrigger.gameObject.activeInHierarchy ) return true; 
			
			return false;
		}
		
		set 
		{ 
			// With no attack trigger assigned, setting CanKill does nothing.
			if( m_cCharacterAttackTrigger != null )
			{
				if( value == true ) 
				{
					m_cCharacterAttackTrigger.gameObject.SetActive(true);
				}
				else          
				{
					m_cCharacterAttackTrigger.gameObject.SetActive(false);
				}
			}
		}
	}
	
	public Transform FollowTarget
	{
		set
		{
			m_cFollowTarget = value;
		}
	}
	
	public Transform LookAtTarget 
	{
		set
		{
			m_cLookAtTarget = value;
		}
	}
	
	public float fMovementAnimator
	{
		set 
		{
			// The value is cached before it is pushed to the Animator, and the getter returns the
			// cache rather than reading the Animator back. The two setters below follow the same
			// pattern.
			m_fMovementAnimator = value;
			m_cAnimator.SetFloat("fMovement", value);
		}
		get 
		{
			return m_fMovementAnimator;
		}
	}
	
	public float fSpeedAnimator
	{
		set 
		{
			m_fSpeedAnimator = value;
			m_cAnimator.SetFloat("fSpeed", value);
		}
		get 
		{
			return m_fSpeedAnimator;
		}
	}
	
	public float fSneakModifierAnimator
	{
		set 
		{
			m_fSneakModifierAnimator = value;
			m_cAnimator.SetFloat("fSneakModifier", value);
		}
		get 
		{
			return m_fSneakModifierAnimator;
		}
	}
	
	public Vector3 PositionLastFrame
	{
		get { return m_vecPositionLastFrame; }
	}
	
	#region Enable/disable shadow
	public void DisableShadow()
	{
		if( m_cCharacterShadow != null )
		{
			m_cCharacterShadow.enabled = false;
		}
	}
		
	public void EnableShadow()
	{
		if( m_cCharacterShadow != null )
		{
			m_cCharacterShadow.enabled = true;
		}
	}
	#endregion
	
	public bool hidden
	{
		get
		{
			return m_hidden;
		}
		
		set
		{
			// The renderers and the shadow change only when the value actually changes, so setting
			// true twice loops over m_acRenderers once. The flag itself is stored on every set.
			if ( !m_hidden && value )
			{
				for ( int i=0; i < m_acRenderers.Length; ++i )
				{
					m_acRenderers[i].enabled = false;	
				}
				
				DisableShadow();
			}
			else if ( m_hidden && !value )
			{
				for ( int i=0; i < m_acRenderers.Length; ++i )
				{
					m_acRenderers[i].enabled = true;
				}
				
				EnableShadow();
			}
			
			m_hidden = value;
		}
	}
	
	public bool PauseAnimator
	{
		set 
		{
			// Write-only. An Animator speed of 0 freezes playback in place and 1 resumes it at
			// normal rate, and the stored flag records which of the two was requested.
			m_bPausedAnimator = value;
			
			if( value == false )
			{
				Animator.speed = 1.0f;
			}
			else
			{
				Animator.speed = 0.0f;
			}
		}
	}
	
	public float MotionSpeed
	{
		get { return m_fMotionSpeed; }
	}
	
	public Vector3 motionVelocity
	{
		get { return m_motionVelocity; }
	}

	public bool InCover
    {
        get { return m_bInCover; }
        set { m_bInCover = value; }
    }
    public bool InShadow
    {
        get { return m_bInShadow; }
        set { m_bInShadow = value; }
    }
	
	public Transform ElevatorTransform
	{ 
		get { return m_cElevator; }	
	}
	
	public Transform CargoElevatorTransform
	{ 
		get { return m_CargoElevator; }	
		set 
		{	
			// m_cCargoElevator takes whatever GetComponent returns, so a transform without a
			// CargoElevator leaves both fields null rather than storing the bare transform.
			if( value != null )
			{
				m_cCargoElevator = value.GetComponent<CargoElevator>();
				if( m_cCargoElevator != null )
				{
					m_CargoElevator = value;
				}
				else
				{
					m_CargoElevator = null;
				}
			}
			else
			{
				m_CargoElevator = null;
				m_cCargoElevator = null;
			}
		}
	}
	
	public CargoElevator CargoElevatorComponent
	{
		get { return m_cCargoElevator; }
	}

	
	public bool IKPositionLeftHandEnabled
	{
		set { m_bIKPositionLeftHandEnabled = value; }
		get { return m_bIKPositionLeftHandEnabled; }
	}
			
	public bool IKPositionRightHandEnabled 
	{
		set { m_bIKPositionRightHandEnabled = value; }
		get { return m_bIKPositionRightHandEnabled; }
	}
			
	public bool IKPositionLeftFootEnabled
	{
		set { m_bIKPositionLeftFootEnabled = value; }
		get { return m_bIKPositionLeftFootEnabled; }
	}
			
	public bool IKPositionRightFootEnabled
	{
		set { m_bIKPositionRightFootEnabled = value; }
		get { return m_bIKPositionRightFootEnabled; }
	}
	
	protected float IKPositionWeightLeftHand
	{
		set { m_fIKPositionWeightLeftHand = value; }
		get { return m_fIKPositionWeightLeftHand; }
	}
			
	protected float IKPositionWeightRightHand 
	{
		set { m_fIKPositionWeightRightHand = value; }
		get { return m_fIKPositionWeightRightHand; }
	}
			
	protected float IKPositionWeightLeftFoot 
	{
		set { m_fIKPositionWeightLeftFoot = value; }
		get { return m_fIKPositionWeightLeftFoot; }
	}
			
	protected float IKPositionWeightRightFoot 
	{
		set { m_fIKPositionWeightRightFoot = value; }
		get { return m_fIKPositionWeightRightFoot; }
	}
	
	protected float IKRotationWeightLeftHand 
	{
		set { m_fIKRotationWeightLeftHand = value; }
		get { return m_fIKRotationWeightLeftHand; }
	}
			
			
	protected float IKRotationWeightRightHand
	{
		set { m_fIKRotationWeightRightHand = value; }
		get { return m_fIKRotationWeightRightHand; }
	}
			
			
	protected float IKRotationWeightLeftFoot 
	{
		set { m_fIKRotationWeightLeftFoot = value; }
		get { return m_fIKRotationWeightLeftFoot; }
	}
			
			
	protected float IKRotationWeightRightFoot 
	{
		set { m_fIKRotationWeightRightFoot = value; }
		get { return m_fIKRotationWeightRightFoot; }
	}

	protected bool IKEnabled 
	{
		set { m_bIKEnabled = value; }
		get { return m_bIKEnabled; }
	}

	private bool m_bGravityEnabled = true;
	
	public bool GravityEnabled
	{
		set 
		{ 
			m_bGravityEnabled = value; 
			
			// Turning gravity off marks the character as grounded. Turning it back on sets
			// m_bFalling from m_bHitBelow, so a character with nothing below it starts falling
			// right away.
			if( !m_bGravityEnabled )
			{
				m_bOnGround = true;
			}
			else
			{
				// If we are really in the air we want to fall
				if( m_bHitBelow )
				{
					m_bFalling = false;
				}
				else
				{
					m_bFalling = true;
				}
			}
		}
		
		get { return m_bGravityEnabled; }
	}

	public JumpPad JumpPad
	{
		set
		{
			m_cJumpPad = value;
						
			// A new pad sets the floor sound from its material, while assigning null clears the
			// pad and leaves the sound as it was.
			if( value != null )
			{
				setFloorSound(JumpPad.m_floorMaterial);
			}
		}
		
		get { return m_cJumpPad; }
	}
	
	public Door CurDoor
	{
		set
		{
			m_cCurDoor = value;
		}
		
		get { return m_cCurDoor; }
	}

	protected bool m_bBlobShadowToggleEnable = true;
	
	#region Followers
	private List<Transform> m_lstFollowers = new List<Transform>();
	
	public List<Transform> Followers
	{
		get { return m_lstFollowers; }
	}
	#endregion
	
	#region Patrol Points
	/// <summary>
	/// Both marker indices start at -1 until patrol zone markers are found.
	/// </summary>
	private int m_nLowerPatrolZoneMarkerIndex = -1;
	public int LowerPatrolZoneMarkerIndex
	{
		get { return m_nLowerPatrolZoneMarkerIndex; }
	}
	
	private int m_nHigherPatrolZoneMarkerIndex = -1;
	public int HigherPatrolZoneMarkerIndex
	{
		get { return m_nHigherPatrolZoneMarkerIndex; }
	}
	#endregion
	
	#region Velocity For Swinging Object
	private int m_nAverageVelocityFrames = 4;
	private List<Vector3> m_qCharacterControllerVelocities = new List<Vector3>();
	
	/// <summary>
	/// Averaged from the velocity samples kept in m_qCharacterControllerVelocities.
	/// </summary>
	protected Vector3 m_vecAverageVelocity = Vector3.zero;
	#endregion
	
	private Vector3 m_portalEnterPosition = Vector3.zero;
	public Vector3 portalEnterPosition
	{
		get { return m_portalEnterPosition;	}
		set	{ m_portalEnterPosition = value; }
	}

	public Types Type
	{
		get { return m_eType; }
	}
	
	public Vector3 Position
	{
		get
		{
			// Once a ragdoll exists, position queries go to the ragdoll instead of this transform.
			// SmartSplineController and GetTransform below switch over in the same way.
			if( m_cCharacterRagdoll )
			{
				return m_cCharacterRagdoll.Position;
			}
			
			return transform.position;
		}
	}
	
	public SmartSplineController SmartSplineController
	{
		get
		{
			if( m_cCharacterRagdoll != null )
			{
				return m_cCharacterRagdoll.m_cSmartSplineController;
			}
			
			return m_cSmartSplineController;
		}
	}
	
	public CharacterController CharacterController
	{
		get { return m_cCharacterController; }
	}
	
	public float Height
	{
		get { return m_fHeight; }
	}
	
	public float Radius
	{
		get { return m_fRadius; }
	}
	
	public bool FacingRight
	{
		// Reads the character's own spline controller, not the ragdoll's one that the
		// SmartSplineController property would return.
		get { return m_cSmartSplineController.FacingRight; }
	}
	
	public bool Dead
	{
		// Health of zero or below counts as dead, so overkill damage that drives health negative
		// still reads as dead.
		get { return m_nHealth <= 0; }
	}
	
	public bool Shrivel
	{
		get { return m_bShrivel; }
	}
	
	public bool IsRagdoll
	{
		get { return m_bRagdoll; }
		set { m_bRagdoll = value; }
	}
	
	public Transform Ragdoll
	{
		get { return m_ragdoll; }
		set { m_ragdoll = value; }
	}
	
	protected void SetTargetMatchJumpPad()
	{
		// Takes the hand target position and rotation and the foot hoist target from the matching
		// edge of JumpPad. None leaves the three match targets unchanged.
		if( m_eJumpPadEdge == JumpPadEdge.Left )
		{
			m_vecMatchTargetHandPosition = JumpPad.LeftEdge.position;
			m_vecMatchTargetHandRotation = JumpPad.LeftEdge.rotation;
			m_vecMatchTargetFootPosition = JumpPad.LeftHoistTarget.position;
		}
		else if( m_eJumpPadEdge == JumpPadEdge.Right )
		{
			m_vecMatchTargetHandPosition = JumpPad.RightEdge.position;
			m_vecMatchTargetHandRotation = JumpPad.RightEdge.rotation;
			m_vecMatchTargetFootPosition = JumpPad.RightHoistTarget.position;
		}
	}

	public float m_fEnableSkidSpeed = 1.0f;
	
	public float m_fEnableHitWallDistance = 1.0f;

	/// <summary>
	/// Zero fall damage on each of the three difficulty levels unless set otherwise in the
	/// Inspector.
	/// </summary>
	public DifficultyValuesInt m_cFallDamage = new DifficultyValuesInt
	(
		new DifficultyValuesInt.DifficultyDataInt(App.DifficultyLevel.Easy, 0),
		new DifficultyValuesInt.DifficultyDataInt(App.DifficultyLevel.Normal, 0),
		new DifficultyValuesInt.DifficultyDataInt(App.DifficultyLevel.Hard, 0)
	);
	
	public float m_fMovementBlend = 2.0f;
	public float m_fMovementBlendOverdrive = 2.0f;
	public float m_fFallForwardVelocityDecayMultiplier = 0.5f;
	
	#region Bat, Bee Variables
	/// <summary>
	/// These start at infinity, larger than any of the in and out ranges below. Each out range is
	/// wider than its in range: 2 against 3 for bees, 1.5 against 2.5 for bats.
	/// </summary>
	protected float m_fBeeRange = Mathf.Infinity;
	protected float m_fBatRange = Mathf.Infinity;
	public float m_fBeeInRange = 2.0f;
	public float m_fBatInRange = 1.5f;
	public float m_fBeeOutRange = 3.0f;
	public float m_fBatOutRange = 2.5f;
	#endregion
	
	#region OnScreenFlag
	/// <summary>
	/// The three screen flags start true, so a new character counts as on screen until they are set
	/// otherwise.
	/// </summary>
	protected bool m_bOnScreenFlag = true;
	public bool IsCharacterControllerOnScreen
	{
		get { return m_bOnScreenFlag; }
	}

    protected bool m_bLeavingScreenFlag = true;
    public bool IsCharacterControllerLeavingScreen
    {
        get { return m_bLeavingScreenFlag; }
    }

    protected bool m_bCanGetOnScreenFlag = true;
	#endregion
	
	private float CharacterGravity
	{
		// Reading this before the static gravity value has been assigned throws.
		get { return m_fCharacterGravity.Value; }
	}
	
	public float m_fGroupRadius = 5.0f;
	
	#region Animator masking
    public float m_fAirResistance = 9.81f;
    public float m_fAirResistanceCurve = 1.0f;
    protected bool m_bApplyAirResistance = true;

    /// <summary>
    /// Keys are compared with Character.MyStatesComparer.Instance rather than the default comparer.
    /// </summary>
    protected Dictionary<Character.States, bool> m_dictUpperBodyStateMask = new Dictionary<Character.States, bool>(Character.MyStatesComparer.Instance);
    public List<Character.States> m_lstUpperBodyStateMask = new List<Character.States>();
    #endregion

	private Vector3 m_lastPosition = Vector3.zero;
	
	public float m_fEdgeCheckCapsulePercentage = 0.5f;
	private Vector3 m_vecTargetPosition = Vector3.zero;
	
	protected void CreateMudokonFarticles(string strPrefix="")
	{
		// The prefix is joined to the path as given, so a prefix of "Body/" looks up
		// "Body/ROOT_NODE/abe_root/Pouch" and the default empty prefix looks up the pouch under
		// this transform.
		string strTransformPath = strPrefix+"ROOT_NODE/abe_root/Pouch";

		Transform cTransform = transform.Find(strTransformPath);
		
		// The particle prefab is loaded from Resources on each call and spawned at the pouch's
		// position and rotation, without a parent.
		Object.Instantiate( UnityEngine.Resources.Load("Particles/Character/Abe/Fart"), cTransform.position, cTransform.rotation );
	}
	
#region If mudokon is in centre of an elevator and facing the right way play laugh
	
	Vector3 GetElevatorCentre(bool bUsePlayersElevator)
	{
		Vector3 vecCentreFloor = Vector3.zero;
		
		Elevator cElevator;
		
		// Uses the elevator transform when one is set, and otherwise the parent of the lift hit
		// transform, either for this character or for App.Player when bUsePlayersElevator is true.
		if (!bUsePlayersElevator)
		{
			if (m_cElevator == null)
			{
				cElevator = m_cLiftHitTransform.parent.GetComponent<Elevator>();
			}
			else
			{
				cElevator = m_cElevator.GetComponent<Elevator>();
			}
		}
		else
		{
			if (App.Player.m_cElevator == null)
			{
				cElevator = App.Player.m_cLiftHitTransform.parent.GetComponent<Elevator>();
			}
			else
			{
				cElevator = App.Player.ElevatorTransform.GetComponent<Elevator>();
			}
		}
		
		// only want to deal with horizontal bits - eg x, z
		return new Vector3(cElevator.m_cFloorCollider.collider.bounds.center.x, this.transform.position.y, cElevator.m_cFloorCollider.collider.bounds.center.z); 		
	}
	
	protected bool SafeToStopMoving(float fOffset = 0f)
	{
		// grab front of character - add extra to stop false trigger
		Vector3 vecFront = SmartSplineController.CalculatePointAlongSpline(CharacterController.radius + fOffset);
		
		// grab back of character - add extra to stop false trigger
		Vector3 vecBack = SmartSplineController.CalculatePointAlongSpline(-(CharacterController.radius + fOffset));
		
		RaycastHit hitFront; RaycastHit hitBack;
		
		// Rays start at half the controller height above the feet and are as long as the full
		// height, so they reach half a height below the feet.
		vecFront.y = vecBack.y = transform.position.y + CharacterController.height * 0.5f;
		
		// use higher mask not to detect elevators
		if (Physics.Raycast(vecFront, -Vector3.up, out hitFront, CharacterController.height, PhysicsMasks.FloorLayerMask))
		{
			if (Physics.Raycast(vecBack, -Vector3.up, out hitBack, CharacterController.height, PhysicsMasks.FloorLayerMask))
			{
				// check the lifts are the same
				LiftController liftFront = hitFront.transform.GetComponent<LiftController>();
				LiftController liftBack = hitBack.transform.GetComponent<LiftController>();
				
				// GetComponent gives null on floors without a LiftController, so two ordinary
				// floors compare equal and pass, while a lift under one probe and plain floor
				// under the other fails.
				if (liftFront == liftBack)
				{
					return true;	
				}
				else
				{
					return false;	
				}
			}		
		}
		
		// Reached whenever either ray misses, so an edge with nothing below one side still counts
		// as safe here.
		return true;
	}
	
	protected bool IsCentredOnElevator(bool bUsePlayersElevator = false, float fDistance = 1f) // use fDistance to adjust where target position is
	{	
		// this character is not centered on an elevator
		if (bUsePlayersElevator)
		{
			if (App.Player.m_cLiftHitTransform == null)
			{
				return false;
			}
		}
		else
		{
			if (m_cLiftHitTransform == null)
			{
				return false;
			}
		}
		
		// look to see if we are near the centre of elevator	
		if (Vector3.Distance(transform.position, GetElevatorCentre(bUsePlayersElevator)) <= fDistance)
		{
			return true;
		}
		
		return false;
	}
	
	protected bool IsFacingElevator(bool bUsePlayersElevator = false)
	{
		// this character is not in a liftzone, just return false.
		if (bUsePlayersElevator)
		{
			if (App.Player.m_cLiftHitTransform == null)
			{
				return false;
			}
		}
		else
		{
			if (m_cLiftHitTransform == null)
			{
				return false;
			}
		}
		
		// check if character is facing towards elevator centre
		if (IsFacing(GetElevatorCentre(bUsePlayersElevator)))
		{
			return true;
		}
		
		return false;
	}
	#endregion
	
    public virtual Transform GetTransform()
    {
        // Once a ragdoll exists, callers get its root transform instead of the character's own
        // transform.
        if (m_cCharacterRagdoll != null)
        {
            return m_cCharacterRagdoll.m_cRoot;
        }
        return transform;
    }
}
