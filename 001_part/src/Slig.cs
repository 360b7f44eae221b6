using UnityEngine;
using System;
using System.Collections.Generic;

[System.Serializable]
[AddComponentMenu("Scripts/Characters/Slig")]
public partial class Slig : ControllableCharacter, AIMessageDamage
{
    /// <summary>
    /// Shared by every guard. Each instance adds itself in Awake and removes itself in OnDestroy,
    /// so entries follow object lifetime rather than whether the guard is alive or dead in play.
    /// </summary>
    public static List<Slig> m_sligs = new List<Slig>();
    /// <summary>
    /// Static, so it is shared across all guards rather than held per guard.
    /// </summary>
    private static List<Slig> lstSligsBeingShot = new List<Slig>();
 
    // Animation state name hashes
    private static int m_nIdleState = Animator.StringToHash("Base Layer.Idle");
    /// <summary>
    /// Hashes are built from the full "Layer.State" path. Renaming a layer or state in the Animator
    /// Controller stops the match without any error, so these strings must follow such renames.
    /// </summary>
    private static int m_nMovementState = Animator.StringToHash("Base Layer.Movement");
    private static int m_nTurnState = Animator.StringToHash("Base Layer.Turn");
    private static int m_nBeatState = Animator.StringToHash("Base Layer.Beat");
    private static int m_nHitWallState = Animator.StringToHash("Base Layer.Hit Wall");
    private static int m_nPossessedState = Animator.StringToHash("Base Layer.Possessed");
    private static int m_nPushWallState = Animator.StringToHash("Base Layer.Push Wall");

    /// <summary>
    /// These states live on a separate "Gamespeak" layer. Checks against them need that layer's
    /// state info, not the base layer's.
    /// </summary>
    private static int m_nGamespeakWhatState = Animator.StringToHash("Gamespeak.What");
    private static int m_nGamespeakLaughState = Animator.StringToHash("Gamespeak.Laugh");
    private static int m_nGamespeakBSState = Animator.StringToHash("Gamespeak.BS");
    private static int m_nGamespeakSmoBSState = Animator.StringToHash("Gamespeak.Smo BS");
    private static int m_nGamespeakHiState = Animator.StringToHash("Gamespeak.Hi");
    private static int m_nGamespeakHereBoyState = Animator.StringToHash("Gamespeak.Here Boy");
    private static int m_nGamespeakFreezeState = Animator.StringToHash("Gamespeak.Freeze");
    private static int m_nGamespeakLookOutState = Animator.StringToHash("Gamespeak.Look Out");
    private static int m_nGamespeakGitImState = Animator.StringToHash("Gamespeak.Git Im");

    /// <summary>
    /// Sleep, Skid, Shoot, Airborne, Button, Pulley, Lever and Death below are also looked up by
    /// their own layer name as the path prefix.
    /// </summary>
    private static int m_nToSleepState = Animator.StringToHash("Sleep.To Sleep");
    private static int m_nSleepState = Animator.StringToHash("Sleep.Sleep");
    private static int m_nWakeUpState = Animator.StringToHash("Sleep.Wake Up");
    private static int m_nDisturbedState = Animator.StringToHash("Sleep.Disturbed");
    private static int m_nDisturbed2State = Animator.StringToHash("Sleep.Disturbed 2");
    private static int m_nDisturbed3State = Animator.StringToHash("Sleep.Disturbed 3");

    private static int m_nSkidStartState = Animator.StringToHash("Skid.Skid Start");
    private static int m_nSkidTurnState = Animator.StringToHash("Skid.Skid Turn");
    private static int m_nSkidStopState = Animator.StringToHash("Skid.Skid Stop");

    private static int m_nAimState = Animator.StringToHash("Shoot.Aim");
    private static int m_nAimIdleState = Animator.StringToHash("Shoot.Aim Idle");
    private static int m_nFireState = Animator.StringToHash("Shoot.Fire");
    private static int m_nShootState = Animator.StringToHash("Shoot.Shoot");
    private static int m_nShootIdleState = Animator.StringToHash("Shoot.Shoot Idle");
    private static int m_nStepBackState = Animator.StringToHash("Shoot.Step Back");

    /// <summary>
    /// The Left and Right variants of each Shoot Z state are separate states, so a check must test
    /// both to cover either direction.
    /// </summary>
    private static int m_nShootZIdleLeftState = Animator.StringToHash("Shoot.Shoot Z Idle Left");
    private static int m_nShootZIdleRightState = Animator.StringToHash("Shoot.Shoot Z Idle Right");
    private static int m_nShootZFireLeftState = Animator.StringToHash("Shoot.Shoot Z Fire Left");
    private static int m_nShootZFireRightState = Animator.StringToHash("Shoot.Shoot Z Fire Right");

    private static int m_nToFallState = Animator.StringToHash("Airborne.To Fall");
    private static int m_nFallState = Animator.StringToHash("Airborne.Fall");
    private static int m_nLandState = Animator.StringToHash("Airborne.Land");

    private static int m_nToButtonLeftState = Animator.StringToHash("Button.To Button Left");
    private static int m_nToButtonRightState = Animator.StringToHash("Button.To Button Right");
    private static int m_nButtonIdleLeftState = Animator.StringToHash("Button.Button Idle Left");
    private static int m_nButtonIdleRightState = Animator.StringToHash("Button.Button Idle Right");
    private static int m_nFromButtonLeftState = Animator.StringToHash("Button.From Button Left");
    private static int m_nFromButtonRightState = Animator.StringToHash("Button.From Button Right");

    private static int m_nToPulleyLeftState = Animator.StringToHash("Pulley.To Pulley Left");
    private static int m_nToPulleyRightState = Animator.StringToHash("Pulley.To Pulley Right");
    private static int m_nFromPulleyLeftState = Animator.StringToHash("Pulley.From Pulley Left");
    private static int m_nFromPulleyRightState = Animator.StringToHash("Pulley.From Pulley Right");
    private static int m_nPulleyIdleState = Animator.StringToHash("Pulley.Pulley Idle");
    private static int m_nPulleyUpState = Animator.StringToHash("Pulley.Pulley Up");
    private static int m_nPulleyDownState = Animator.StringToHash("Pulley.Pulley Down");

    private static int m_nLeverLeftState = Animator.StringToHash("Lever.Lever Left");
    private static int m_nLeverRightState = Animator.StringToHash("Lever.Lever Right");

    private static int m_nShotBackIdleState = Animator.StringToHash("Death.Shot Back Idle");
    private static int m_nShotFrontIdleState = Animator.StringToHash("Death.Shot Front Idle");
    private static int m_nShotWiggleState = Animator.StringToHash("Death.Wiggle");
    private static int m_nDeathZapState = Animator.StringToHash("Death.Zap");
    private static int m_nDeathShrykullZapState = Animator.StringToHash("Death.Shrykull Zap");

    // AI brains

    private const float m_fSkidStopDisplacement = 2.5f;
    /// <summary>
    /// Skid distances are constants and can't be tuned per guard in the Inspector. A stop skid
    /// moves 2.5 units, while a turn skid moves 1.5.
    /// </summary>
    private const float m_fSkidTurnDisplacement = 1.5f;
    private const float m_fSkidTurnDistance = 1f;
    private SligBrain m_eBrain; public SligBrain Brain { get { return m_eBrain; } }


    // Initialisation
    // Movement initial state
    [SerializeField]
    private InitialStates m_eInitialState;
    /// <summary>
    /// The setter lets other code replace the Inspector value at runtime.
    /// </summary>
    public InitialStates InitialState { get { return m_eInitialState; } set { m_eInitialState = value; } }
    private ExitState m_eExitState;

    // Control
    public ParticleSystem m_cPossessionParticles;

    // Hearing
    private Bounds m_cSoftHearingRange;
    /// <summary>
    /// The Initial extents sit beside the working extents, so the starting values are kept
    /// separately from the current ones.
    /// </summary>
    public Vector3 m_vecSoftHearingExtents;
    public Vector3 m_vecInitialSoftHearingExtents;

    /// <summary>
    /// The hard hearing bounds are kept apart from the soft ones, so the two ranges can differ in
    /// size.
    /// </summary>
    private Bounds m_cHardHearingRange;
    public Vector3 m_vecHardHearingExtents;
    public Vector3 m_vecInitialHardHearingExtents;

    // Visiton
    public float m_fVisionRange = 6.0f;
    /// <summary>
    /// Vision has separate ranges for the main plane and the background. Both default to 6 units.
    /// </summary>
    public float m_fBackgroundVisionRange = 6.0f;

    // Sound
    const float m_fSpeedMin = 0.0f;
    const float m_fSpeedMax = 1.0f;

    // Sound decisions
    private DisturbedEventData m_sDisturbedEvent;

    // Movement
    const float m_fMovementMin = 0.0f;
    const float m_fMovementMax = 1.0f;

    // Patrol motion
    [SerializeField]
    private float m_fPatrolWaitLeftMin;
    public float PatrolWaitLeftMin { get { return m_fPatrolWaitLeftMin; } set { m_fPatrolWaitLeftMin = value; } }
    [SerializeField]
    private float m_fPatrolWaitLeftMax;
    public float PatrolWaitLeftMax { get { return m_fPatrolWaitLeftMax; } set { m_fPatrolWaitLeftMax = value; } }
    [SerializeField]
    private float m_fPatrolWaitRightMin;
    public float PatrolWaitRightMin { get { return m_fPatrolWaitRightMin; } set { m_fPatrolWaitRightMin = value; } }
    [SerializeField]
    private float m_fPatrolWaitRightMax;
    public float PatrolWaitRightMax { get { return m_fPatrolWaitRightMax; } set { m_fPatrolWaitRightMax = value; } }
    /// <summary>
    /// Each timer comes from TimerManager when the field is initialised, which is once per guard
    /// instance.
    /// </summary>
    Timer m_cPatrolWaitTimer = TimerManager.GetTimer();

    // Bug
    private bool m_bInitialFallHappened = false;

    // Aims and actions
    public float m_fBeatMudokonRange = 1.0f;

    public float m_fPossessionTimerDuration;

    // Actions
    // Attack
    public float m_fPanicEdgeTurnRange = 0.5f; // Edge range at which panicking Slig will randomly turn rather than going off the edge
    /// <summary>
    /// DifficultyValues fields hold one value per difficulty setting, so tuning one setting does
    /// not change the others.
    /// </summary>
    public DifficultyValuesFloat m_cShotDelay;
    public float m_fShotFalloffRange;
    public DifficultyValuesFloat m_cShotDamageMin;
    public DifficultyValuesFloat m_cShotDamageMax;
    public DifficultyValuesFloat m_cShotAccuracyMin;
    public DifficultyValuesFloat m_cShotAccuracyMax;
    public Transform m_cGunMuzzle;
    public GameObject m_cGunshotMuzzleParticle;
    public GameObject m_cGunshotTracerParticle;
    public GameObject m_cGunshotMissParticle;
    private TakeDamageMessage m_cGunshotDamage;
    public bool m_bFreezeCommand;
    private bool m_bFreezeSingleShot;
    public float m_fMaxMissParticleRange = 3.0f;	// Distance from Slig's gun that the miss particle will be at
    public float m_fMissTracerRotation = -5.0f;		// Amount (in degrees) that missed shots will have from the camera direction
    public float m_fTracerWallRange = 5.0f;			// Distance from the Slig's gun that a bullet tracer particle will ignore hitting a collider

    // Shoot Z
    public int m_nShootZMinShotsPerBurst = 3; // Minimum number of shots that will be fired even if a non-enemy becomes a target.
    public int m_nShootZNormalisedTimeOnEntry;    // Normalised time to jump shoot ready state to on entering shooting
    public int m_nShootZPartingShots; // Total shots SligZ can fire in one loop of the Shoot Z shoot animations
    public float m_fShootZTimeout = 2.0f; // Time to wait after last shoot Z when wakeup sound happens
    public float m_fShootZSquibRange = 0.5f;    // Range of shooting Z near wall or elevator to squib instead of hit.
    private bool m_bShootZAccurate;
    private bool m_bPartingShots;
    private bool m_bIsShootZ;
    private Timer m_cShootZTimeout = TimerManager.GetTimer();
    public DifficultyValuesFloat m_cShootZDamageMin;
    public DifficultyValuesFloat m_cShootZDamageMax;
    public DifficultyValuesFloat m_cShootZAccuracyMin;
    public DifficultyValuesFloat m_cShootZAccuracyMax;
    /// <summary>
    /// A Shoot Z reload is counted in shots. With the default of 3, a reload comes after every
    /// third shot.
    /// </summary>
    public int m_nNumShotsZForReload = 3;

    // Search
    public float m_fSearchIdleTimeout = 1;
    private Timer m_cSearchIdleTimer = TimerManager.GetTimer();
    public int m_nSearchLookAroundTurnLoops = 3;
    public float m_fSearchLookAroundTurnLoopWaitMin = 0.5f;
    public float m_fSearchLookAroundTurnLoopWaitMax = 1;
    private int m_nSearchLookAroundLoopsExecuted;

    // Control
    private bool m_bPollingForChantRelease = false;
    private bool m_bCanDepossess = false;

    // Depossession
    private Timer m_cDepossessionTimer = TimerManager.GetTimer();
    /// <summary>
    /// Depossession waits 3 seconds by default before it takes effect.
    /// </summary>
    public float m_fDepossessionTimerDuration = 3.0f;

    // Return
    public int m_nGunshotsBeforeStepBack = 3;
    public float m_fPlayerGunshotRange = 10;

    // Companion
    public Slog m_cFollowingSlog;
    public float m_fChaseEndWallEdgeRange;
    public float m_fChaseEndVisionRange;

    // Private variables
    private bool m_bBeatReady = true;

    // Death
    public int m_nGunshotsForExplode = 8; // Number of gunshots Sligs have to take before exploding.

    // Sleep
    private Timer m_cSleepDisturbedTimer = TimerManager.GetTimer();
    private Timer m_cSleepDisturbedBufferTimer = TimerManager.GetTimer();
    public float m_fSleepDisturbedTimeout = 2.0f;
    public DifficultyValuesFloat m_cSleepDisturbedBufferTimeout;
    public float m_fSleepReturnTimeout = 15.0f;
    private Timer m_cSleepReturnTimer = TimerManager.GetTimer();
    public SleepController m_sleepZs;
    /// <summary>
    /// These two values bound the lifetime of the sleep Z effects. The minimum is expected to be no
    /// greater than the maximum.
    /// </summary>
    public float m_minSLeepZLifetime;
    public float m_maxSLeepZLifetime;

    // Gamespeak
    public int m_nPanicSFXRandomChance = 50; // Chance of panic sfx being played each shot.
    private bool m_bHelpSFXPlaying;
    public bool m_bPanicPastPatrolZone = true;
    private Timer m_cPostGamespeakTimer = TimerManager.GetTimer();
    private Timer m_cPanicTimer = TimerManager.GetTimer();
    /// <summary>
    /// Panic lasts a random time between the minimum and maximum, 1 to 2 seconds by default.
    /// </summary>
    public float m_fPanicTimeoutMin = 1;
    public float m_fPanicTimeoutMax = 2;
    /// <summary>
    /// Also read as a percentage chance, like the panic sound chance above.
    /// </summary>
    public int m_nIdleSFXRandomChance = 50;
    private bool m_bWhatGamespeakAllowed = true;
    public Timer m_cShootAimIdleTimer = TimerManager.GetTimer();

    // Death wait timers
    public float m_fDeathDepossessedWait = 1f;
    public float m_fDeathDeathPlaneWait = 1f;        // This is used as a fallback unless something better is in place, so at least something attempts to kill something left behind.
    public float m_fDeathGrinderWait = 1f;
    /// <summary>
    /// A zap death waits 4 seconds, longer than the 1-second default used by the other death
    /// causes.
    /// </summary>
    public float m_fDeathZapWait = 4f;
    public float m_fDeathExplosionWait = 1f;
    public float m_fDeathShotWait = 1f;
    public float m_fDeathBeeWait = 1f;

    // Preset animator flags to speed up state change checking
    private string[] m_astrAnimatorFlags = new string[55];

    // Aiming parameters
    public Transform m_cMask;

    // Distance Measurement.  Slig laser scans forwards to detect character a distance away.
    public ScannerLaser m_cVisorScanner;

    // Position at which the Visor Scan is targeted.  The higher this is, the more likely players are to crouch and avoid it instead of moving out of it's way.
    public GameObject m_cVisorScanTarget;
    public GameObject m_cVisorScanStart;
    public GameObject m_cVisorScanReturn;

    private Zappable m_cZappable;

    // Death diagnostics
    public List<Character> m_lstSligsKilledByPlayer = new List<Character>();
    private bool m_bBeingShot;

    // in-game Vox.
    private bool m_bFreezeCommandGiven;
    private float m_fIdleVoxCooldown;
    public bool m_bDying;
    /// <summary>
    /// Idle speech is held back by an 8-second cooldown between lines.
    /// </summary>
    private float m_fIdleVoxCooldownTime = 8f;

    bool m_bEnteredPossession = true;

    bool m_bIKOn = false;

    private JAWStateMachine.SMStates m_ePreFallState;
    private bool m_bAbeDeadLaughing;

    private bool m_bDebugLogSligDead = true;

    /// <summary>
    /// Read as a percentage chance out of 100 that a beating happens.
    /// </summary>
    public int m_nBeatActionChance = 50; // chance of beating

    private bool m_bBandaidAltRagdollDeath;

    // Things to communicate back to brain controller
    private SligBrain m_eLastBrain;
    private Character.States m_eLastState;

    private bool m_bDisturbedBySligBeingShot;
    private bool m_bDoingTargetDeadOutcome;
    private AnimationRandomiser m_cAbeDeadRandomiser;
    private Slig m_cShotBySlig;
    private ControllableCharacter m_cControllableCharacterPossessing;
    private bool m_bReachedInitialPosition;
    private AnimationRandomiser m_cBeatingRandomiser;
    private bool m_bDoBeatOutcome = true;
    private List<Transform> m_lstBeatenMudokons = new List<Transform>();
    public float m_fPlayerBeatRange = 1.0f;
    private bool m_bChaseOffEdges = false;
    public bool m_bChaseRunToMarkerReached = false;
    private ShadowZone m_cRunningToShadowZone;
    bool m_bElevatorStartedMoving = false;

    /// <summary>
    /// Once the shot count reaches this value, bullet tracer particles are turned off. The default
    /// is 10 shots.
    /// </summary>
    public int m_nMinShots = 10;	// Number of shots that will trigger the bullet tracers to be turned off
    private int m_nBulletCounter;	// Number of shots that Slig has fired, used to determine when to use the particle tracers
    private int m_nBulletCounterBackground;	// Number of shots that Slig has fired, used to determine when to use the background tracers
    public DifficultyValuesInt m_cForcedShotMissCount;
    public DifficultyValuesInt m_cForcedBackgroundShotMissCount;

    private List<ParticleSystem> m_lstGunshotParticles = new List<ParticleSystem>();
    public bool m_bGunshotsOn;

    public float m_fRagdollBeatForce = 10.0f;
    public float m_fRagdollBeatAngle = 10.0f;

    private List<Character.GamespeakEventHeardData> m_lstSligGamespeakEvents = new List<Character.GamespeakEventHeardData>();

    private bool m_bSligPossessedNearby; // Check if sligs are possessed nearby, return if so.

    private bool m_bDisturbedBySound;

    private bool m_bGamespeakWaitingOnElevator;
    private bool m_bFacingTarget;
    private int m_nBulletCounterAtStart;
    private int m_nBulletCounterCurrent;

    private bool m_bShouldWake;

    private bool m_bVisorScannerVisible;

    bool m_bShootZNormalisedTimeSet = false;

    /// <summary>
    /// Stores the Slog that is following this guard. Passing null clears it.
    /// </summary>
    public void SlogFollowing(Slog cSlog)
    {
        m_cFollowingSlog = cSlog;
    }

    public override void Awake()
    {
        // Registration comes first so the shared list includes this guard before any base
        // initialisation runs. OnDestroy removes it again, so the list only holds guards that have
        // not been destroyed.
        m_sligs.Add(this);

        // Set up preset status flags list
        int nNum = 0;
        // Fills the flag-name cache from the AnimatorFlag enum, skipping the None and NumItems
        // entries. Names are stored in declaration order, packed from index 0 with no gaps.
        foreach (string strFlagName in System.Enum.GetNames(typeof(AnimatorFlag)))
        {
            // The two skipped names are compared as strings, so a member with either name is left
            // out wherever it sits in the enum.
            if (strFlagName != AnimatorFlag.None.ToString() && strFlagName != AnimatorFlag.NumItems.ToString())
            {
                // The cache array has a fixed length of 55. If AnimatorFlag gains enough members
                // that more than 55 names remain after skipping None and NumItems, this write
                // throws an IndexOutOfRangeException in Awake. If there are fewer, the trailing
                // slots stay null.
                m_astrAnimatorFlags[nNum] = strFlagName;
                nNum++;
            }
        }
        // Base Awake runs only after registration and the flag cache are done, so anything the
        // base class triggers during Awake already sees a filled cache.
        base.Awake();
    }

    public override void OnDestroy()
    {
        // Removing a guard that is not in the list does nothing, so this stays harmless if Awake
        // never ran.
        m_sligs.Remove(this);
        // The base class is torn down after the shared list no longer holds this guard.
        base.OnDestroy();
    }
}
