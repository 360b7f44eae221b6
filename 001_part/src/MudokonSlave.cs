/*
 * Runs one worker non-player character as a state machine of enter/execute/exit callbacks, which
 * Start registers. Every instance is also kept in a shared static registry. Each Update polls
 * EventEar for gamespeak events into m_lstGamespeakHeard, and the current state's execute callback
 * reads them to pick the next state through SetState or ReInitStateMachine. Follow-on actions are
 * queued as ExitState values, which the animator-driven "Brainless" states run once their
 * animation settles back to a resting pose. StoreState and RestoreState copy the fields to and
 * from the nested MudokonSlaveObjectState, whose IO method reads and writes them in one fixed
 * order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static Savable;

[AddComponentMenu("Scripts/Characters/Mudokon Slave")]

[System.Serializable]
public class MudokonSlave : Character, AIMessageDamage
{
  /// <summary>
  /// Registry of every live instance. Awake adds to it and OnDestroy removes from it. It is scanned
  /// by MudokonIsCleaningAbeBlood, by the response syncing in BrainlessGamespeakEnter and by
  /// OtherMudokonHeardHelloGamespeak. The capacity of 32 only presizes the list; more instances
  /// still fit.
  /// </summary>
  public static List<MudokonSlave> m_lstMudokonSlaves = new List<MudokonSlave>(32);

	private const float m_fSpeedMin = 0.0f;
	private const float m_fSpeedMax = 1.0f;
	private const float m_fMovementMin = 0.0f;
	private const float m_fMovementMax = 1.0f;
	/// <summary>
	/// Sneak modifier written while the animator sits in the Sneak Idle state (see
	/// FollowIdleExecute), shaping the blend curves toward sneaking.
	/// </summary>
	private const float m_fSneakModifierSneak = 0.0f;
	/// <summary>
	/// Sneak modifier written while the animator sits in the plain Idle state, the counterpart of
	/// m_fSneakModifierSneak.
	/// </summary>
	private const float m_fSneakModifierWalk = 1.0f;
	/// <summary>
	/// Distance along the spline, in spline units, within which GoToPortal and PortalRunExecute
	/// switch from running to leaping. It is compared with the absolute difference of the two
	/// DistanceFromStart values.
	/// </summary>
	private const float m_fPortalLeapDistance = 3.0f;

  /// <summary>
  /// Full-path hashes ("Layer.State") computed once and compared against
  /// m_cCurrentStateInfo.nameHash and m_cNextStateInfo.nameHash. If a state is renamed or moved to
  /// another layer in the animator controller, the hash stops matching and the execute callbacks
  /// that wait on it never advance.
  /// </summary>
  private static int m_nIdleState = Animator.StringToHash("Base Layer.Idle");
  private static int m_nSneakIdleState = Animator.StringToHash("Base Layer.Sneak Idle");
  private static int m_nMovementState = Animator.StringToHash("Base Layer.Movement");
  /// <summary>
  /// Work-layer hash for the floor-cleaning loop. Start crossfades to it, and the beaten states
  /// wait for it before handing control back to CleanFloor.
  /// </summary>
  private static int m_nCleanFloorState = Animator.StringToHash("Work.Clean Floor");
  private static int m_nCleanFloor1State = Animator.StringToHash("Work.Clean Floor 1");
  private static int m_nCleanFloor2State = Animator.StringToHash("Work.Clean Floor 2");
  /// <summary>
  /// Work-layer hash for the wall-cleaning loop. CleanWallToExecute waits for it before entering
  /// the CleanWall state.
  /// </summary>
  private static int m_nCleanWallState = Animator.StringToHash("Work.Clean Wall");
  private static int m_nCleanWall1State = Animator.StringToHash("Work.Clean Wall 1");
  private static int m_nCleanWall2State = Animator.StringToHash("Work.Clean Wall 2");
  private static int m_nToCleanWallLeftState = Animator.StringToHash("Work.To Clean Wall Left");
  private static int m_nToCleanWallRightState = Animator.StringToHash("Work.To Clean Wall Right");
  /// <summary>
  /// Hash of the crouched pose that BrainlessCrouch and BrainlessCrouchTurn wait for before
  /// draining their queues.
  /// </summary>
  private static int m_nCrouchIdleState = Animator.StringToHash("Work.Crouched");
  private static int m_nDeathFrontIdleState = Animator.StringToHash("Death.Front Idle");
  private static int m_nDeathBackIdleState = Animator.StringToHash("Death.Back Idle");
  /// <summary>
  /// Hash of the zap death clip. DeathZapExecute moves on to the gib state once its normalized time
  /// passes 0.9.
  /// </summary>
  private static int m_nDeathZapState = Animator.StringToHash("Death.Zap");
  /// <summary>
  /// Hash of the cower loop. BrainlessCowerExecute only starts timing the exit from cowering after
  /// this state is reached.
  /// </summary>
  private static int m_nCowerState = Animator.StringToHash("Work.Cower");

  /// <summary>
  /// Snapshot of every slave-specific field, written by StoreState, read by RestoreState and
  /// serialised by IO. Slig, portal, elevator and cargo-elevator links are held as integer
  /// references rather than objects, so the snapshot can be written to a stream.
  /// </summary>
  public class MudokonSlaveObjectState : CharacterObjectState
  {
    /// <summary>
    /// Version constant for this state class. IO reads and writes its own local value rather than
    /// this constant.
    /// </summary>
    private const int nVersion = 0;
    
    // member variables
    public MudokonSlaveBrain m_savedBrain;

    public TimerState m_savedFollowWaitTimerState;
    public bool m_savedFollowing;
    public int m_savedTargetPortalReference;
    public bool m_savedStoppedOnEdge;
    public int m_savedSlaveCargoElevatorReference;

    public ExitState[] m_savedExitStateQueue;

    public TimerState m_savedGamespeakResponseState;
    public bool m_savedTimerRunning;

    public TimerState m_savedCowerTimerState;

    public int m_savedSligBeatingMeReference;

    public GamespeakResponse m_savedGamespeakResponse;
    public DisturbedEventInfoState m_savedDisturbedEventInfoState;

    public bool m_savedBeingBeaten;

    public int m_savedElevtorReference;
    public int m_savedPassangerMarkerReference;

    public TimerState m_savedWorkRandomSFXTimer;
    public int m_savedConsecutiveHellos;
    public GamespeakSFX m_savedGamespeakSFX;
    public bool m_savedRescued;

    public float m_savedAnimatorMovement;
    public float m_savedAnimatorSneakModifier;
    public bool m_savedChangeToSneakIdle;
    public TimerState m_savedChangeIdleTimerState;
    public TimerState m_savedRandomiseCleanWallTimerState;
    public TimerState m_savedRandomiseCleanFloorTimerState;
    public bool m_bSavedWillStopCowering;
    public int m_nSavedShootingSligReference;
    public bool m_bSavedAbeDeadCleaning;
    public TimerState m_cSavedChokeDelayTimer;
    public bool m_bSavedReactedToFart;

    public bool m_bSavedMustDrop;
    public bool m_bSavedWaitingAtDeathDrop;

    /// <summary>
    /// Created non-null so StoreState can Add entries straight away.
    /// </summary>
    public List<GamespeakEventHeardDataState> m_lstSavedGamespeakEventHeardData = new List<GamespeakEventHeardDataState>();

    public MudokonSlaveObjectState()
    {
    }

    /// <summary>
    /// Copy constructor used by Clone. Value fields are copied. The exit-state array and the
    /// heard-event list are assigned by reference, so the clone and the source share those two
    /// objects.
    /// </summary>
    private MudokonSlaveObjectState(MudokonSlaveObjectState state)
      : base( state )
    {
      m_savedBrain = state.m_savedBrain;

      m_savedFollowWaitTimerState = state.m_savedFollowWaitTimerState;

      m_savedFollowing = state.m_savedFollowing;
      m_savedTargetPortalReference = state.m_savedTargetPortalReference;
      m_savedStoppedOnEdge = state.m_savedStoppedOnEdge;
      m_savedSlaveCargoElevatorReference = state.m_savedSlaveCargoElevatorReference;

      m_savedExitStateQueue = state.m_savedExitStateQueue;

      m_savedGamespeakResponseState = state.m_savedGamespeakResponseState;
      m_savedTimerRunning = state.m_savedTimerRunning;

      m_savedCowerTimerState = state.m_savedCowerTimerState;

      m_savedSligBeatingMeReference = state.m_savedSligBeatingMeReference;

      m_savedGamespeakResponse = state.m_savedGamespeakResponse;
      m_savedDisturbedEventInfoState = state.m_savedDisturbedEventInfoState;

      m_savedBeingBeaten = state.m_savedBeingBeaten;

      m_savedElevtorReference = state.m_savedElevtorReference;
      m_savedPassangerMarkerReference = state.m_savedPassangerMarkerReference;
      
      m_savedWorkRandomSFXTimer = state.m_savedWorkRandomSFXTimer;
      m_savedConsecutiveHellos = state.m_savedConsecutiveHellos;
      m_savedGamespeakSFX = state.m_savedGamespeakSFX;
      m_savedRescued = state.m_savedRescued;

      m_savedAnimatorMovement = state.m_savedAnimatorMovement;
      m_savedAnimatorSneakModifier = state.m_savedAnimatorSneakModifier;
      m_savedChangeToSneakIdle = state.m_savedChangeToSneakIdle;
      m_savedChangeIdleTimerState = state.m_savedChangeIdleTimerState;
      m_savedRandomiseCleanWallTimerState = state.m_savedRandomiseCleanWallTimerState;
      m_savedRandomiseCleanFloorTimerState = state.m_savedRandomiseCleanFloorTimerState;
      m_bSavedWillStopCowering = state.m_bSavedWillStopCowering;
      m_nSavedShootingSligReference = state.m_nSavedShootingSligReference;
      m_bSavedAbeDeadCleaning = state.m_bSavedAbeDeadCleaning;
      m_cSavedChokeDelayTimer = state.m_cSavedChokeDelayTimer;
      m_bSavedReactedToFart = state.m_bSavedReactedToFart;
      m_bSavedMustDrop = state.m_bSavedMustDrop;
      m_bSavedWaitingAtDeathDrop = state.m_bSavedWaitingAtDeathDrop;

      m_lstSavedGamespeakEventHeardData = state.m_lstSavedGamespeakEventHeardData;
    }

    public override ScriptedObjectState Clone()
    {
      return new MudokonSlaveObjectState( this );
    }

    /// <summary>
    /// One method serves both save and load, each call reading or writing the field passed by ref.
    /// The order below therefore is the file format: a field added or moved must sit at the same
    /// point in the sequence, or every later field shifts.
    /// </summary>
    public override void IO( )
    {
      // Starts at 0, so a save writes 0. On load it receives the stored number, which nothing here
      // checks afterwards.
      int nVersionLoad = 0;
      IOStream.IO( ref nVersionLoad );

      IOStream.IOEnum<MudokonSlaveBrain>( ref m_savedBrain );

      App.SaveLoadSystem.IOTimerState( ref m_savedFollowWaitTimerState );

      IOStream.IO( ref m_savedFollowing );
      IOStream.IO( ref m_savedTargetPortalReference );
      IOStream.IO( ref m_savedStoppedOnEdge );
      IOStream.IO( ref m_savedSlaveCargoElevatorReference );

      IOStream.IOEnum<ExitState>( ref m_savedExitStateQueue );

      App.SaveLoadSystem.IOTimerState( ref m_savedGamespeakResponseState );
      IOStream.IO( ref m_savedTimerRunning );

      App.SaveLoadSystem.IOTimerState( ref m_savedCowerTimerState );

      IOStream.IO( ref m_savedSligBeatingMeReference );

      IOStream.IOEnum<GamespeakResponse>( ref m_savedGamespeakResponse );
      App.SaveLoadSystem.IODisturbedEventInfoState( ref m_savedDisturbedEventInfoState );

      IOStream.IO( ref m_savedBeingBeaten );

      IOStream.IO( ref m_savedElevtorReference );
      IOStream.IO( ref m_savedPassangerMarkerReference );

      App.SaveLoadSystem.IOTimerState( ref m_savedWorkRandomSFXTimer );
      IOStream.IO( ref m_savedConsecutiveHellos );

      IOStream.IOEnum<GamespeakSFX>( ref m_savedGamespeakSFX );

      IOStream.IO( ref m_savedRescued );

      IOStream.IO( ref m_savedAnimatorMovement );
      IOStream.IO( ref m_savedAnimatorSneakModifier );
      IOStream.IO( ref m_savedChangeToSneakIdle );
      App.SaveLoadSystem.IOTimerState( ref m_savedChangeIdleTimerState );
      App.SaveLoadSystem.IOTimerState( ref m_savedRandomiseCleanWallTimerState );
      App.SaveLoadSystem.IOTimerState( ref m_savedRandomiseCleanFloorTimerState );
      IOStream.IO( ref m_bSavedWillStopCowering );
      IOStream.IO( ref m_nSavedShootingSligReference );
      IOStream.IO( ref m_bSavedAbeDeadCleaning );
      App.SaveLoadSystem.IOTimerState( ref m_cSavedChokeDelayTimer );
      IOStream.IO( ref m_bSavedReactedToFart );
      IOStream.IO( ref m_bSavedMustDrop );
      IOStream.IO( ref m_bSavedWaitingAtDeathDrop );

      App.SaveLoadSystem.IOGamespeakEventHeardDataStateList( ref m_lstSavedGamespeakEventHeardData );

      // The base class fields come after all the subclass fields in the stream, because this call
      // is made last.
      base.IO();
    }

    /// <summary>
    /// Returns the class tag the save system stores for this state type.
    /// </summary>
    public override SaveLoad.ClassID GetClassID()
    {
      return SaveLoad.ClassID.MudokonSlaveObjectState;
    }

  }

  /// <summary>
  /// Voice variants. Start passes the member name, through ToString, to the "mudokon_slave" switch
  /// group of AkSoundEngine. Each name must therefore match a switch value exactly, and renaming a
  /// member silently changes which voice plays. NumberOfVoices is a count sentinel, not a voice.
  /// </summary>
  public enum voiceOverSwitches
  {
    None,
    Slave_01_mike_debonis,
    Slave_02_paul_mcdonough,
    Slave_03_ryan_stewart,
    Slave_04_steve_gregson,
    Slave_05_david_hewlett,
    Slave_06_tom_grassick,
    Slave_07_zack_furniss,
    Slave_08_ben_wilson,
    Slave_09_chris_fern,
    Slave_10_danny_kilpatrick,
    Slave_11_dante_bisceliga,
    Slave_12_david_hayter,
    Slave_13_john_aquilla,
    Slave_14_john_gray,
    Slave_15_newton_faulkner,
    Slave_16_stephen_dalzell,
    Slave_17_wil_edwards,
    Slave_18_jack_menhorn,
    Slave_19_andrew_hamblin,
    Slave_dlc_alf,

    NumberOfVoices
  }

  /// <summary>
  /// Coarse behaviour mode, set by the enter callbacks of the states. It is read by GoToWork,
  /// AbeDead, BrainlessFallEnter and BrainlessLandExecute to decide where to go after an
  /// interruption.
  /// </summary>
  public enum MudokonSlaveBrain
  {
    Work,
    Follow,
    Portal,
    ElevatorEvacuate,
    Death,
    AbeDead,
    Depressed,
  }

  /// <summary>
  /// Chooses the starting state in Start and the work state GoToWork returns to when the slave is
  /// at its initial position.
  /// </summary>
  public enum InitialStates
  {
    CleanFloor,
    CleanWall
  }

  /// <summary>
  /// Animator parameter names for every flag except None and NumItems. With NumItems at 31 the
  /// array holds 30 entries, matching the 30 real flags tIdle through tSneakTurn, and Awake fills
  /// it in enum order.
  /// </summary>
  private string[] m_astrAnimatorFlags = new string[ (int)AnimatorFlag.NumItems - 1 ];
  /// <summary>
  /// Member names are used verbatim as animator trigger names through ToString in SetAnimatorFlag.
  /// Each must therefore exist as a parameter in the controller. NumItems must stay last, because
  /// the array size above and the filtering in Awake rely on it.
  /// </summary>
  public enum AnimatorFlag
  {
    None,
    tIdle,
    tMovement,
    tTurn,

    tCleanFloor,
    tCleanWallLeft,
    tCleanWallRight,

    tFromCleanWallLeft,
    tFromCleanWallRight,

    tCrouch,
    tUncrouch,
    tUncrouchFast,
    tUncrouchTurn,
    tCrouchTurn,

    tLeap,
    tFall,
    tLand,

    tHello,
    tOK,
    tNo,
    tLaugh,
    tAngry,

    tDeathBack,
    tDeathFront,
    tDeathZap,
    tDeathChoke,

    tBeatenBack,
    tBeatenFront,

    tCower,

    tSneakIdle,
    tSneakTurn,

    NumItems
  }

  /// <summary>
  /// Deferred actions stored in m_queueExitState. A state that has to finish an animation first
  /// (turn, uncrouch, crouch, gamespeak, land, leap) dequeues one when its pose settles and runs it
  /// through ProcessExitState.
  /// </summary>
  public enum ExitState
  {
    GoToGamespeak,
    GoToFollow,
    GoToPortal,
    GoToElevator,
    GoToAbeCorpse
  }

  /// <summary>
  /// Response chosen before entering BrainlessGamespeak. BrainlessGamespeakExecute maps it to the
  /// matching animator trigger once any sync delay has run out.
  /// </summary>
  public enum GamespeakResponse
  {
    None,
    OK,
    No,
    Hello,
    Laugh,
    Angry
  }

  /// <summary>
  /// Voice line matched to a response. MudokonSlaveGamespeak maps it to an AkSoundEngine event
  /// name, and None posts nothing.
  /// </summary>
  public enum GamespeakSFX
  {
    None,
    Angry,
    Greet,
    GreetAnnoyed,
    Laugh,
    FartResponse,
    WaitPositive,
    FollowPositive,
    FollowNegative
  }

  /// <summary>
  /// Which answer to Abe's command is pending. Update uses it to choose the voice delay and whether
  /// to voice through a gamespeak state or a direct sound event.
  /// </summary>
  private enum FollowResponseType
  {
    None,
    Wait,
    Follow
  }

  private enum MovementPreset
  {
    Sneak,
    Walk,
    Run,
    Idle
  }

  /// <summary>
  /// Records what last disturbed the slave: the transform to react to and the word spoken. Portal
  /// handlers, EventEarEventRegistered and GamespeakOutcomeProcessed write it.
  /// BrainlessGamespeakEnter reads the word to decide whether to sync with other slaves.
  /// </summary>
  public struct DisturbedEventInfo
  {
    public Transform cTarget;
    public Ear2.Word eWordSpoken;
  }

  /// <summary>
  /// Starts in Work. The enter callbacks of the individual states overwrite it.
  /// </summary>
  private MudokonSlaveBrain m_eBrain = MudokonSlaveBrain.Work;
  /// <summary>
  /// Delay before the idle pose swaps between sneak idle and plain idle. FollowIdleExecute starts
  /// it and acts when it expires.
  /// </summary>
  private Timer m_cChangeIdleTimer = TimerManager.GetTimer( false );

  [SerializeField]
  private InitialStates m_eInitialState;
  [SerializeField]
  private int m_ID;

  /// <summary>
  /// Saved and restored with the object state alongside the matching floor timer.
  /// </summary>
  private Timer m_cRandomiseCleanWallTimer = TimerManager.GetTimer( false );
  public float m_fRandomiseCleanWallMin = 2.5f;
  public float m_fRandomiseCleanWallMax = 5.0f;
  public int m_nRandomTurnChance = 25;

  private Timer m_cRandomiseCleanFloorTimer = TimerManager.GetTimer( false );
  public float m_fRandomiseCleanFloorMin = 2.5f;
  public float m_fRandomiseCleanFloorMax = 5.0f;

  /// <summary>
  /// When it expires, CleanFloorExecute plays a work vocal and restarts it with a new random wait
  /// between the min and max below (10 to 15 seconds by default).
  /// </summary>
  private Timer m_cWorkRandomSFXTimer = TimerManager.GetTimer( false );
  public float m_fWorkRandomSFXMinWait = 10.0f;
  public float m_fWorkRandomSFXMaxWait = 15.0f;

  public bool m_bRandomiseTurns = true;

  /// <summary>
  /// Started by FollowWaitEnter for m_fFollowTimeout seconds. When it expires, FollowWaitExecute
  /// sends the slave back to work.
  /// </summary>
  private Timer m_cFollowWaitTimer = TimerManager.GetTimer( false );
  public float m_fFollowTimeout = 5.0f;

  /// <summary>
  /// Pause before a Follow Me or Wait command takes effect. DoFollowMeOutcome and the Wait handlers
  /// copy it into m_fFollowResponseTime, and Update counts that down. A value of zero or less skips
  /// the pause, acting at once and starting the voice countdown directly.
  /// </summary>
  public float m_fFollowResponseDelay = 0.4f;
  private float m_fFollowResponseTime = 0.0f;
  /// <summary>
  /// Voice delays armed by Update once the response pause ends. With the defaults, a Follow Me
  /// heard at time 0 moves the slave at 0.4 s and voices the acceptance at 1.4 s, while a Wait
  /// voices its OK at 0.9 s.
  /// </summary>
  public float m_fFollowResponseVoiceTimeFollowMe = 1.0f;
  public float m_fFollowResponseVoiceTimeWait = 0.5f;
  private float m_fFollowResponseVoiceTime = 0.0f;
  /// <summary>
  /// Voice delays used instead when m_fFollowResponseDelay is not positive, since the pause then
  /// never runs.
  /// </summary>
  private float m_fFollowMeVoiceResponseDelay = 0.5f;
  private float m_fWaitVoiceResponseDelay = 0.5f;
  /// <summary>
  /// Pending command type. It is reset to None after a Follow Me answer is voiced.
  /// </summary>
  private FollowResponseType m_FollowResponseType = FollowResponseType.None;

  /// <summary>
  /// Marks this slave as the one App tracks in m_cAlf. In Kill, its death also sets m_bAlfDead and
  /// asks App to respawn after 3 seconds.
  /// </summary>
  public bool m_bAlf = false;

  /// <summary>
  /// True once a Follow Me has been accepted. GoToFollow sends a non-following slave to FollowWait
  /// instead of moving it, and GoToWork, PortalClosed and the Wait handlers clear it.
  /// </summary>
  private bool m_bFollowing = false;
  /// <summary>
  /// Set by PortalOpen and cleared by PortalClosed. While it is non-null, DisturbedByPortal reports
  /// true every call, pulling working or following slaves toward the portal.
  /// </summary>
  private Portal m_cTargetPortal = null;

  /// <summary>
  /// Saved with the state. A rescued slave is always restored by RestoreState, even when a level
  /// reset would otherwise skip it.
  /// </summary>
  public bool m_bRescued = false;

  public voiceOverSwitches m_voiceOver;

  /// <summary>
  /// Counts greetings in a row. GamespeakOutcomeProcessed increments it for Hello or AllOYa and
  /// zeroes it for anything else. DoGamespeakHello answers angrily when it is above 3, so counts 0
  /// to 3 give a normal greeting and the fifth greeting in a row is answered angrily.
  /// </summary>
  private int m_nConsecutiveHellos = 0;

  private bool m_stoppedOnEdge = false;

  /// <summary>
  /// Elevator being evacuated, set by EvacuateElevator. ElevatorEvacuateExecute reads its
  /// m_slaveCheck bounds every frame.
  /// </summary>
  private CargoElevator m_cargoElevator = null;
  /// <summary>
  /// FIFO of deferred actions. EnqueueExitStateToFront pushes to the head. PortalOpen and AbeDead
  /// clear it first, so their action replaces whatever was pending.
  /// </summary>
  private Queue<ExitState> m_queueExitState = new Queue<ExitState>();

  /// <summary>
  /// Sync delay for a gamespeak response. Other slaves read its CountdownDuration in their own
  /// BrainlessGamespeakEnter to line their responses up after this one.
  /// </summary>
  protected Timer m_cGamespeakResponseTimer = TimerManager.GetTimer( false );
  /// <summary>
  /// True while a gamespeak response is still waiting to be triggered. Set on entering
  /// BrainlessGamespeak and cleared once the response trigger fires.
  /// </summary>
  private bool m_bTimerRunning = false;
  public float m_fGamespeakResponseMin = 0.0f;
  public float m_fGamespeakResponseMax = 0.5f;
  /// <summary>
  /// Extra gap added after the longest wait of the other slaves already responding, so synced
  /// responses follow one another instead of overlapping.
  /// </summary>
  public float m_fGamespeakResponseDelay = 0.4f;

  /// <summary>
  /// Cower timer with two phases: first the fixed m_fCowerDuration, then a random 0.5 to 1.5
  /// seconds once the slig has stopped firing.
  /// </summary>
  private Timer m_cCowerTimer = TimerManager.GetTimer( false );
  public float m_fCowerDuration = 5.0f;
  /// <summary>
  /// Limits the nervous laugh to one per run of fart events. The cleaning states reset it on the
  /// first frame that hears neither a fart nor a Slig warning.
  /// </summary>
  private bool m_bReactedToFart = false;
  /// <summary>
  /// Set by Beaten. The beaten states call EnableBeatOutcome on it once the slave is back in the
  /// floor-cleaning pose.
  /// </summary>
  private Slig m_cSligBeatingMe = null;
  public bool m_bBeingBeaten = false;

  /// <summary>
  /// Random delay of 0 to 1 second before the choke animation in DeathChoke, so slaves gassed
  /// together don't choke in unison.
  /// </summary>
  private Timer m_cChokeDelayTimer = TimerManager.GetTimer( false );

  /// <summary>
  /// Elevator spot claimed through GetPassengerMarkerInfo, held from the approach until the ride
  /// ends. FollowElevatorRideExecute releases it by clearing m_bOccupied and nulling this field.
  /// </summary>
  private Elevator.PassengerMarkerInfo m_cPassengerMarkerInfo = null;
  /// <summary>
  /// Spline distance within which the slave counts as standing on its passenger marker. For
  /// example, positions 10.05 and 10.0 differ by 0.05, which is inside the range.
  /// </summary>
  private float m_fPassengerMarkerStopRange = 0.1f;
  private GamespeakResponse m_eGamespeakResponse;
  private GamespeakSFX m_eGamespeakSFX;
  /// <summary>
  /// Percent chance of laughing at a fart. DoFartOutcome draws an integer 0 to 100 inclusive, so
  /// the default of 20 laughs on 21 of 101 outcomes (about 20.8%). Otherwise the slave gives the
  /// stunned fart response.
  /// </summary>
  public int m_nFartResponseChance = 20;
  /// <summary>
  /// Distance at which a slave following Abe stops. Start raises any value at or below 1.0 to 1.1.
  /// </summary>
  public float m_fFollowRange = 1.0f;
  /// <summary>
  /// Stop distance used when the follow target is another slave rather than Abe.
  /// </summary>
  public float m_fFollowMudRange = 1.0f;
  /// <summary>
  /// Beyond this distance from the follow target, FollowMovementExecute runs even if the target
  /// only walks, unless the target is sneaking.
  /// </summary>
  public float m_fFollowRunRange = 5.0f;

  /// <summary>
  /// Set by DoFollowMeOutcome when a Follow Me arrives while the slave is waiting at a death drop.
  /// It makes GoToFollow ignore the drop and walk off the edge. BrainlessLandExit clears it after
  /// landing.
  /// </summary>
  private bool m_bMustDrop = false;

  /// <summary>
  /// Look-ahead distance for the wall check in GoToFollow. A wall this close stops following and
  /// leaves the slave idle.
  /// </summary>
  private float m_fFollowWallEdgeCheckRange = 1.0f;

  /// <summary>
  /// Gamespeak events heard and not yet acted on, each with the first sender EventEar reported.
  /// GamespeakWasHeard keeps at most one entry per event. GamespeakOutcomeProcessed empties the
  /// whole list, and being off screen (without following Abe) also empties it.
  /// </summary>
  private List<GamespeakEventHeardData> m_lstGamespeakHeard = new List<GamespeakEventHeardData>();

  /// <summary>
  /// Set for this slave and every slave following Abe when GoToFollow finds a death drop ahead. A
  /// later Follow Me then turns it into m_bMustDrop.
  /// </summary>
  private bool m_bWaitingAtDeathDrop = false;

  private DisturbedEventInfo m_sDisturbedEventInfo;

  /// <summary>
  /// True once the idle pose has been switched, or scheduled to switch, to sneak idle.
  /// FollowIdleExecute uses it to react once per change in Abe's sneaking.
  /// </summary>
  private bool m_bChangeToSneakIdle = false;
  /// <summary>
  /// Random range, in seconds, for the delay before the idle pose follows Abe's change in sneaking.
  /// </summary>
  public float m_fChangeIdleMin = 0.0f;
  public float m_fChangeIdleMax = 0.5f;

  /// <summary>
  /// Marks the second cower phase, in which only the short random timer remains before returning to
  /// work.
  /// </summary>
  private bool m_bWillStopCowering = false;
  /// <summary>
  /// Slig taken from the sender of a Slig warning in GamespeakOutcomeProcessed.
  /// BrainlessCowerExecute watches its m_bGunshotsOn.
  /// </summary>
  private Slig m_cShootingSlig = null;

  /// <summary>
  /// Set when this slave goes to Abe's corpse. Update calls AbeDead only while no slave in the
  /// registry has it set, so only one slave goes to the corpse.
  /// </summary>
  private bool m_bAbeDeadCleaning = false;

  private bool m_bDebugLogSlave = false;
  private Character.States m_eLastStateSlave = Character.States.None;
  private bool m_bDetectPortal = false;
  private bool m_bDetectPortalOpen = false;
  private bool m_bTurnedLastRandom = false;

  /// <summary>
  /// Current behaviour mode; read-only from outside.
  /// </summary>
  public MudokonSlaveBrain Brain
  {
    get
    {
      return m_eBrain;
    }
  }

  public InitialStates InitialState
  {
    get
    {
      return m_eInitialState;
    }
    set
    {
      m_eInitialState = value;
    }
  }

  /// <summary>
  /// Identifier passed to App.killMudokon when the slave dies.
  /// </summary>
  public int ID
  {
    get
    {
      return m_ID;
    }
    set
    {
      m_ID = value;
    }
  }

  /// <summary>
  /// Registers in the static registry and fills the animator flag name array before the base class
  /// wakes.
  /// </summary>
  public override void Awake( )
  {
    m_lstMudokonSlaves.Add( this );

    int nIndex = 0;
    string[] astrAnimatorFlags = Enum.GetNames( typeof( AnimatorFlag ) );
    foreach ( string strThisFlag in astrAnimatorFlags )
    {
      // Skips the two sentinels, so nIndex advances only for real flags and the array fills
      // contiguously from index 0.
      if ( strThisFlag != AnimatorFlag.None.ToString() && strThisFlag != AnimatorFlag.NumItems.ToString() )
      {
        m_astrAnimatorFlags[ nIndex ] = strThisFlag;
        nIndex++;
      }
    }

    base.Awake();
  }

  // Use this for initialization
  public override void Start( )
  {
    // A follow range of 1.0 or less becomes 1.1; for example 0.8 becomes 1.1, while 1.5 stays as
    // it is.
    if ( m_fFollowRange <= 1.0f )
    {
      m_fFollowRange = 1.1f;
    }

    // Seeds the cached sneak modifier from the animator's current value before any state writes
    // it.
    m_fSneakModifierAnimator = Animator.GetFloat( "fSneakModifier" );

    // Table of state machine states, each mapped to its enter, execute and exit callbacks. Init
    // receives it below and the state machine switches among these entries.
    Dictionary<JAWStateMachine.SMStates, JAWState> smStateInfo = new Dictionary<JAWStateMachine.SMStates, JAWState>( MyStateMachineComparer.Instance );

    // JAWS MudokonSlave
    smStateInfo.Add( JAWStateMachine.SMStates.MudokonSlaveCleanFloor, new JAWState( CleanFloorEnter, CleanFloorExecute, CleanFloorExit ) );
    // Every state used by SetState, EnqueueState or ReInitStateMachine in this class must have an
    // entry here, or the state machine has no callbacks for it.
    smStateInfo.Add( JAWStateMachine.SMStates.MudokonSlaveCleanWall, new JAWState( CleanWallEnter, CleanWallExecute, CleanWallExit ) );
    smStateInfo.Add( JAWStateMachine.SMStates.MudokonSlaveCleanWallTo, new JAWState( CleanWallToEnter, CleanWallToExecute, CleanWallToExit ) );
    smStateInfo.Add( JAWStateMachine.SMStates.MudokonSlaveCleanWallFrom, new JAWState( CleanWallFromEnter, CleanWallFromExecute, CleanWallFromExit ) );
    smStateInfo.Add( JAWStateMachine.SMStates.MudokonSlaveGetUpForKillBySlog, new JAWState( WorkGetUpForKillBySlogEnter, WorkGetUpForKillBySlogExecute, WorkGetUpForKillBySlogExit ) );
    smStateInfo.Add( JAWStateMachine.SMStates.MudokonSlaveFollowWait, new JAWState( FollowWaitEnter, FollowWaitExecute, FollowWaitExit ) );
    smStateInfo.Add( JAWStateMachine.SMStates.MudokonSlaveFollowIdle, new JAWState( FollowIdleEnter, FollowIdleExecute, FollowIdleExit ) );
    smStateInfo.Add( JAWStateMachine.SMStates.MudokonSlaveFollowMovement, new JAWState( FollowMovementEnter, FollowMovementExecute, FollowMovementExit ) );
    smStateInfo.Add( JAWStateMachine.SMStates.MudokonSlaveFollowElevatorCentre, new JAWState( FollowElevatorCentreEnter, FollowElevatorCentreExecute, FollowElevatorCentreExit ) );
    smStateInfo.Add( JAWStateMachine.SMStates.MudokonSlaveFollowElevatorRide, new JAWState( FollowElevatorRideEnter, FollowElevatorRideExecute, FollowElevatorRideExit ) );
    smStateInfo.Add( JAWStateMachine.SMStates.MudokonSlaveFollowElevatorEvacuate, new JAWState( ElevatorEvacuateEnter, ElevatorEvacuateExecute, ElevatorEvacuateExit ) );
    smStateInfo.Add( JAWStateMachine.SMStates.MudokonSlavePortalRun, new JAWState( PortalRunEnter, PortalRunExecute, PortalRunExit ) );
    smStateInfo.Add( JAWStateMachine.SMStates.MudokonSlavePortalWait, new JAWState( PortalWaitEnter, PortalWaitExecute, PortalWaitExit ) );
    smStateInfo.Add( JAWStateMachine.SMStates.MudokonSlaveDeathGib, new JAWState( DeathGibEnter, DeathGibExecute, DeathGibExit ) );
    smStateInfo.Add( JAWStateMachine.SMStates.MudokonSlaveDeathFront, new JAWState( DeathFrontEnter, DeathFrontExecute, DeathFrontExit ) );
    smStateInfo.Add( JAWStateMachine.SMStates.MudokonSlaveDeathBack, new JAWState( DeathBackEnter, DeathBackExecute, DeathBackExit ) );
    smStateInfo.Add( JAWStateMachine.SMStates.MudokonSlaveDeathZap, new JAWState( DeathZapEnter, DeathZapExecute, DeathZapExit ) );
    smStateInfo.Add( JAWStateMachine.SMStates.MudokonSlaveDeathZapGib, new JAWState( DeathZapGibEnter, DeathZapGibExecute, DeathZapGibExit ) );
    smStateInfo.Add( JAWStateMachine.SMStates.MudokonSlaveDeathChoke, new JAWState( DeathChokeEnter, DeathChokeExecute, DeathChokeExit ) );
    smStateInfo.Add( JAWStateMachine.SMStates.MudokonSlaveWalkToAbeCorpse, new JAWState( WalkToAbeCorpseEnter, WalkToAbeCorpseExecute, WalkToAbeCorpseExit ) );
    smStateInfo.Add( JAWStateMachine.SMStates.MudokonSlaveBrainlessTurn, new JAWState( BrainlessTurnEnter, BrainlessTurnExecute, BrainlessTurnExit ) );
    smStateInfo.Add( JAWStateMachine.SMStates.MudokonSlaveBrainlessSneakTurn, new JAWState( BrainlessSneakTurnEnter, BrainlessSneakTurnExecute, BrainlessSneakTurnExit ) );
    smStateInfo.Add( JAWStateMachine.SMStates.MudokonSlaveBrainlessCrouch, new JAWState( BrainlessCrouchEnter, BrainlessCrouchExecute, BrainlessCrouchExit ) );
    smStateInfo.Add( JAWStateMachine.SMStates.MudokonSlaveBrainlessUncrouch, new JAWState( BrainlessUncrouchEnter, BrainlessUncrouchExecute, BrainlessUncrouchExit ) );
    smStateInfo.Add( JAWStateMachine.SMStates.MudokonSlaveBrainlessUncrouchTurn, new JAWState( BrainlessUncrouchTurnEnter, BrainlessUncrouchTurnExecute, BrainlessUncrouchTurnExit ) );
    smStateInfo.Add( JAWStateMachine.SMStates.MudokonSlaveBrainlessGamespeak, new JAWState( BrainlessGamespeakEnter, BrainlessGamespeakExecute, BrainlessGamespeakExit ) );
    smStateInfo.Add( JAWStateMachine.SMStates.MudokonSlaveBrainlessLeap, new JAWState( BrainlessLeapEnter, BrainlessLeapExecute, BrainlessLeapExit ) );
    smStateInfo.Add( JAWStateMachine.SMStates.MudokonSlaveBrainlessFall, new JAWState( BrainlessFallEnter, BrainlessFallExecute, BrainlessFallExit ) );
    smStateInfo.Add( JAWStateMachine.SMStates.MudokonSlaveBrainlessLand, new JAWState( BrainlessLandEnter, BrainlessLandExecute, BrainlessLandExit ) );
    smStateInfo.Add( JAWStateMachine.SMStates.MudokonSlaveBrainlessBeatenBack, new JAWState( BrainlessBeatenBackEnter, BrainlessBeatenBackExecute, BrainlessBeatenBackExit ) );
    smStateInfo.Add( JAWStateMachine.SMStates.MudokonSlaveBrainlessBeatenFront, new JAWState( BrainlessBeatenFrontEnter, BrainlessBeatenFrontExecute, BrainlessBeatenFrontExit ) );
    smStateInfo.Add( JAWStateMachine.SMStates.MudokonSlaveBrainlessCower, new JAWState( BrainlessCowerEnter, BrainlessCowerExecute, BrainlessCowerExit ) );
    smStateInfo.Add( JAWStateMachine.SMStates.MudokonSlaveBrainlessCrouchTurn, new JAWState( BrainlessCrouchTurnEnter, BrainlessCrouchTurnExecute, BrainlessCrouchTurnExit ) );

    // call our JAWS machine contructor with the new list of states
    switch ( m_eInitialState )
    {
      // Floor workers start in CleanFloor, jumping straight into the clean floor clip at a random
      // normalized time so that neighbouring workers are out of step.
      case InitialStates.CleanFloor:
        Init( smStateInfo, JAWStateMachine.SMStates.MudokonSlaveCleanFloor, Character.Types.MudokonSlave, 0.070f, true );
        m_cAnimator.CrossFade( m_nCleanFloorState, 0.0f, 0, UnityEngine.Random.Range( 0.0f, 1.0f ) );
        break;
      case InitialStates.CleanWall:
        // Wall workers start in CleanWallTo and are turned a quarter turn to face the wall: -90
        // degrees about up when facing right, +90 when facing left.
        Init( smStateInfo, JAWStateMachine.SMStates.MudokonSlaveCleanWallTo, Character.Types.MudokonSlave, 0.070f, true );
        if ( FacingRight )
        {
          transform.Rotate( Vector3.up, -90.0f );
        }
        else
        {
          transform.Rotate( Vector3.up, 90.0f );
        }
        // Jumping straight to Clean Wall lets CleanWallToExecute see that hash on its first
        // settled frame and switch to CleanWall without playing the approach animation.
        m_cAnimator.CrossFade( m_nCleanWallState, 0.0f, 0, 0.0f );
        break;
    }

    Ground();

    // Chooses which recorded voice this slave uses; the switch value is the enum member name.
    AkSoundEngine.SetSwitch( "mudokon_slave", m_voiceOver.ToString(), this.gameObject );

    // Runs after Init so the base class starts with the state machine already built.
    base.Start();

    if ( m_bAlf )
    {
      // This mud is the last mud
      App.getInstance().m_cAlf = this;
    }
  }

  // Update is called once per frame
  public override void Update( )
  {
    // debug log state change
    if ( m_bDebugLogSlave )
    {
      // Only active with m_bDebugLogSlave set; records the latest state and portal status so that
      // a change can be detected on a later frame.
      bool bHasPortal = m_cTargetPortal != null;
      bool bOpenPortal = false;
      if ( bHasPortal )
        bOpenPortal = m_cTargetPortal.IsOpen;

      if ( m_eLastStateSlave != m_eState || m_bDetectPortal != bHasPortal || m_bDetectPortalOpen != bOpenPortal )
      {
        m_eLastStateSlave = m_eState;
        m_bDetectPortal = bHasPortal;
        m_bDetectPortalOpen = bOpenPortal;
      }
    }

    base.Update();

    if ( m_bTimeSliceOffscreenAnimationEnable )
    {
      UpdateScreenBehaviorTimeSlice( Time.deltaTime );
    }

    // Following state timer counting down to the next state change, and any change/exit from follow state 
    if ( m_fFollowResponseTime > 0.0f )
    {
      m_fFollowResponseTime -= Time.deltaTime;
      if ( m_fFollowResponseTime <= 0.0f )
      {
        m_fFollowResponseTime = 0.0f;

        if ( m_FollowResponseType == FollowResponseType.Follow )
        {
          m_fFollowResponseVoiceTime = m_fFollowResponseVoiceTimeFollowMe;
        }
        else if ( m_FollowResponseType == FollowResponseType.Wait )
        {
          m_fFollowResponseVoiceTime = m_fFollowResponseVoiceTimeWait;
        }
        else
        {
          // With no pending command type, the voice countdown stays at zero and no answer is
          // voiced.
          m_fFollowResponseVoiceTime = 0.0f;
        }

        GoToFollow();
      }
    }

    // Following state voice timer counting down to a response to an Abe command
    if ( m_fFollowResponseVoiceTime > 0.0f )
    {
      m_fFollowResponseVoiceTime -= Time.deltaTime;
      if ( m_fFollowResponseVoiceTime <= 0.0f )
      {
        // A Wait is answered through the gamespeak state (OK animation and voice) and then returns
        // to the follow logic.
        if ( m_FollowResponseType == FollowResponseType.Wait )
        {
          m_eGamespeakResponse = GamespeakResponse.OK;
          m_eGamespeakSFX = GamespeakSFX.WaitPositive;
          GoToGamespeak();
          m_queueExitState.Enqueue( ExitState.GoToFollow );
        }
        else if ( m_FollowResponseType == FollowResponseType.Follow )
        {
          // A Follow Me answer plays only the voice event, with no gamespeak state, so the slave
          // keeps moving.
          m_FollowResponseType = FollowResponseType.None;
          AkSoundEngine.PostEvent( "Play_vox_mudslave_followPos", this.gameObject );
        }
      }
    }

    // Check for gamespeak events
    CheckForGamespeakEvents();

    // fall check - maintain fall unless rescued
    if ( !Dead && !m_bOnGround && m_eState != States.Fall )
    {
      ReInitStateMachine( JAWStateMachine.SMStates.MudokonSlaveBrainlessFall );
    }

    // Abe death
    if ( App.abe.Dead && !MudokonIsCleaningAbeBlood() )
    {
      AbeDead();
    }

    // Off-screen animation pausing runs through three steps. WaitForOffscreen waits until the
    // slave is off screen and can't come on screen. OffScreenWaitForNextSMState waits for a
    // cleaning state and then pauses the animator. OffscreenGoodMatch counts paused frames until
    // the slave reappears or the state changes, and either one unpauses it.
    if ( m_bTimeSliceOffscreenAnimationEnable)
    {
      switch ( m_eTimeSliceOffscreenAnimationPauseState )
      {
        case TimeSliceAnimationPauseState.WaitForOffscreen:
            {
                      if ( (!m_bOnScreenFlag) && (!m_bCanGetOnScreenFlag) )
            {
              m_eTimeSliceOffscreenAnimationPauseState = TimeSliceAnimationPauseState.OffScreenWaitForNextSMState;
              // Both set to -1 so the next step evaluates the current state even if it has not
              // changed.
              m_nTimeSliceAnimationLastAnimationSMStateInt = -1;
              m_nTimeSliceAnimationPauseCount = -1;
            }
            break;
          }
        case TimeSliceAnimationPauseState.OffScreenWaitForNextSMState:
                      if ( m_bOnScreenFlag || m_bCanGetOnScreenFlag )
            {
              m_eTimeSliceOffscreenAnimationPauseState = TimeSliceAnimationPauseState.WaitForOffscreen;
              UnPauseAnimationSpeed();
            }
            else if ( m_nTimeSliceAnimationLastAnimationSMStateInt != (int)m_eState || m_nTimeSliceAnimationPauseCount == -1 )
            {
              m_nTimeSliceAnimationLastAnimationSMStateInt = (int)m_eState;
              // Only the looping cleaning states are paused; all other states keep animating so
              // their execute callbacks, which wait on animator states, can still finish.
              if ( m_eState == States.CleanFloor || m_eState == States.CleanWall )
              {

                m_eTimeSliceOffscreenAnimationPauseState = TimeSliceAnimationPauseState.OffscreenGoodMatch;
                m_nTimeSliceAnimationPauseCount = 0;
                PauseAnimationSpeed();
              }
            }
            break;
        case TimeSliceAnimationPauseState.OffscreenGoodMatch:
                      if ( m_bOnScreenFlag || m_bCanGetOnScreenFlag )
            {
              m_eTimeSliceOffscreenAnimationPauseState = TimeSliceAnimationPauseState.WaitForOffscreen;
              UnPauseAnimationSpeed();
            }
            else if ( m_nTimeSliceAnimationLastAnimationSMStateInt != (int)m_eState )
            {
              m_eTimeSliceOffscreenAnimationPauseState = TimeSliceAnimationPauseState.OffScreenWaitForNextSMState;
              UnPauseAnimationSpeed();
            }
            else
            {
              m_nTimeSliceAnimationPauseCount++;
            }
            break;
      }
    }
  }

  /// <summary>
  /// Creates the ragdoll only once and only when dead, then deactivates the character if the
  /// ragdoll was created.
  /// </summary>
  protected override void SpawnRagdoll()
  {
    if ( Dead && m_instantiatedRagdoll == null )
    {
      base.SpawnRagdoll();

      if ( m_instantiatedRagdoll != null )
      {
        Active = false;
      }
    }
  }

  /// <summary>
  /// A zapped ragdoll is reactivated and played through the zap death states; m_bRagdollZapped is
  /// set before DeathZapEnter runs.
  /// </summary>
  public override void RagdollZapped( Transform cZapPosition )
  {
    Active = true;

    m_bRagdollZapped = true;

    ReInitStateMachine( JAWStateMachine.SMStates.MudokonSlaveDeathZap );

    base.RagdollZapped( cZapPosition );
  }

  // Returns true if a Mudokon is cleaning Abe's blood
  private bool MudokonIsCleaningAbeBlood( )
  {
        // True when any registered slave, including this one, is heading to or cleaning Abe's
        // corpse.
        for ( int i = 0; i < m_lstMudokonSlaves.Count; i++ )
        {
            if ( m_lstMudokonSlaves[i].m_bAbeDeadCleaning )
            {
        return true;
      }
    }
    return false;
  }

  // Snaps a Mudokon that is cleaning a wall to the spline rotation.
  // This needs to be centralised in Character probably.
  private void SnapWallCleaningSlavesToSplineRotation( )
  {
    // and also orient to spline I think as it will tend to Z spin anyway
    if ( SmartSplineController.FacingRight )
    {
    transform.rotation = SmartSplineController.Rotation;
    } else
    {
      transform.rotation = SmartSplineController.RotationOpposite;
    }
    SmartSplineController.EvaluateDirection();
  }

  /// <summary>
  /// Kills the specified cTakeDamageMessage.
  /// </summary>
  private void Kill( TakeDamageMessage cTakeDamageMessage )
  {
    AkSoundEngine.PostEvent( "Stop_vo_mud_slaves", this.gameObject ); //This is to stop playing sfx when mud dies while talking    
        if ( (App.abe.HasFollower( this.transform )) )
        {
            App.getInstance().CheckOopsTrophy();
        }

    // Abe sees this slave as the last one; losing it triggers App's respawn after 3 seconds.
    if ( m_bAlf )
    {
      // kill alf and respawn alf
      App.getInstance().m_bAlfDead = true;

          App.getInstance().Respawn( 3.0f );
        }

        switch ( cTakeDamageMessage.Type )
        {
            case TakeDamageMessage.Types.Shot:
      case TakeDamageMessage.Types.Scrab:
      case TakeDamageMessage.Types.Slog:
        // A wall cleaner goes straight to a ragdoll, pushed away from the sender at 5 units along
        // the normalized direction and turned 180 degrees about up from the sender's rotation.
        // Other slaves play a front or back death depending on whether they face the sender.
        if ( m_eState == States.CleanWall )
        {
          AkSoundEngine.PostEvent( "Play_vox_mudslave_die", this.gameObject );
          Vector3 cDirection = ( transform.position - cTakeDamageMessage.Sender.position ).normalized;

          ToRagdoll( cDirection * 5.0f, cTakeDamageMessage.Sender.rotation * Quaternion.AngleAxis( 180.0f, transform.up ) );
        }
        else
        {
          if ( IsFacing( cTakeDamageMessage.Sender ) )
          {
            ReInitStateMachine( JAWStateMachine.SMStates.MudokonSlaveDeathFront );
          }
          else
          {
            ReInitStateMachine( JAWStateMachine.SMStates.MudokonSlaveDeathBack );
          }
        }
                    break;

                case TakeDamageMessage.Types.Zap:
        // Records where the zap came from before the zap death state starts.
        SetDeathZapPosition( cTakeDamageMessage.Sender, false );
        ReInitStateMachine( JAWStateMachine.SMStates.MudokonSlaveDeathZap );
                    break;

      case TakeDamageMessage.Types.Explosion:
      case TakeDamageMessage.Types.Grinder:
      case TakeDamageMessage.Types.UnderfloorMeatGrinder:
        ReInitStateMachine( JAWStateMachine.SMStates.MudokonSlaveDeathGib );
                        break;

        case TakeDamageMessage.Types.DeathPlane:
        // A fall through a trapdoor also counts toward the trophy check. BrainlessFallExit clears
        // the flag after landing.
        if ( m_bFellThroughTrapdoor )
        {
            App.getInstance().CheckOopsTrophy();
        }

        // A fall into a death plane changes no state. The fall scream plays once and the character
        // is deactivated when it leaves the screen, unless it is already deactivating or hidden.
        if ( !m_bDeactivateWhenOffScreen && !hidden )
        {
          AkSoundEngine.PostEvent( "Play_vox_mudslave_fall", this.gameObject );
          m_bDeactivateWhenOffScreen = true;
          m_bDiedFromDeathPlane = true;
        }
        break;

      case TakeDamageMessage.Types.FallingMeat:
        // Falling meat goes straight to a ragdoll and always runs the trophy check, whether or not
        // the slave was following Abe.
        AkSoundEngine.PostEvent( "Play_falling_object_mudokon_impact", this.gameObject );
        App.getInstance().CheckOopsTrophy();
        ToRagdoll();
        break;

      case TakeDamageMessage.Types.Gas:
        ReInitStateMachine( JAWStateMachine.SMStates.MudokonSlaveDeathChoke );
        break;
    }
        // Runs for every damage type, including those with no case above.
        App.getInstance().killMudokon( ID, true );

    Abe cAbeReference = App.getInstance().m_Abe;
    // Takes the slave out of Abe's followers before Abe is told of the death.
    if ( cAbeReference.HasFollower( transform ) ) cAbeReference.RemoveFollower( transform );
        cAbeReference.MudDeath( this );
    }

    /// <summary>
    /// Destroys this Mudokon instance.
    /// </summary>
    public override void OnDestroy( )
    {
        // Removes this instance from the shared registry before the base class tears down.
        m_lstMudokonSlaves.Remove( this );

        base.OnDestroy();
    }

    /// <summary>
    /// Takes damage;
    /// </summary>
    /// <param name='cTakeDamageMessage'>
    /// C take damage message.
    /// </param>
    public void TakeDamageInterface( TakeDamageMessage cTakeDamageMessage )
    {
        if ( Dead )
        {
            return;
        }

        if ( cTakeDamageMessage.DamageAmount != 0 )
        {
            m_nHealth -= cTakeDamageMessage.DamageAmount;
            if ( Dead )
            {
                Kill( cTakeDamageMessage );
            }

            // Shots leave blood whether or not they kill.
            if ( cTakeDamageMessage.Type == TakeDamageMessage.Types.Shot )
            {
                GenerateBloodSplatter( cTakeDamageMessage.Sender );
            }
        }
    }

  /// <summary>
  /// Chooses sneak idle or plain idle to match Abe's gait and crossfades only when the animator is
  /// neither in nor heading to that state, so repeated calls don't restart the clip. The random
  /// start time desynchronises slaves idling together.
  /// </summary>
  private void GoToIdle()
  {
    ClearAnimatorFlags();

    if ( App.abe.GetComponent<Character>().IsSneaking )
    {
      if ( m_cCurrentStateInfo.nameHash != m_nSneakIdleState || ( m_cAnimator.IsInTransition( 0 ) && m_cNextStateInfo.nameHash != m_nSneakIdleState ) )
      {
        Animator.CrossFade( m_nSneakIdleState, m_fFloorTolerance, 0, UnityEngine.Random.Range( 0, 1f ) );

        m_bSneaking = true;

        m_bChangeToSneakIdle = true;
      }
    }
    else
    {
            if ( m_cCurrentStateInfo.nameHash != m_nIdleState || ( m_cAnimator.IsInTransition( 0 ) && m_cNextStateInfo.nameHash != m_nIdleState ) )
            {
                Animator.CrossFade( m_nIdleState, m_fFloorTolerance, 0, UnityEngine.Random.Range( 0, 1f ) );

                m_bSneaking = false;

                m_bChangeToSneakIdle = false;
            }
    }
  }

    /// <summary>
    /// Picks the turn animation that matches the follow target's gait, so a slave following a
    /// sneaking target turns in sneak style.
    /// </summary>
    private void GoToTurn()
    {
        if ( m_cFollowTarget.GetComponent<Character>().IsSneaking )
        {
            SetState( JAWStateMachine.SMStates.MudokonSlaveBrainlessSneakTurn );
        }
        else
        {
            SetState( JAWStateMachine.SMStates.MudokonSlaveBrainlessTurn );
        }
    }

  /// <summary>
  /// Puts one action at the head of the queue and keeps the rest in order; for example,
  /// [GoToFollow] with GoToGamespeak becomes [GoToGamespeak, GoToFollow].
  /// </summary>
  private void EnqueueExitStateToFront( ExitState eExitStateToFront )
  {
    ExitState[] astrExising = m_queueExitState.ToArray();
    m_queueExitState.Clear();
    m_queueExitState.Enqueue( eExitStateToFront );
    for ( int i = 0; i < astrExising.Length; i++ )
    {
      m_queueExitState.Enqueue( astrExising[i] );
    }
  }

  /// <summary>
  /// Run sets the movement and speed parameters to 1. Walk and Idle set the movement parameter to
  /// 0, speed to 1 and the sneak modifier to 1. A Sneak preset leaves the animator values
  /// unchanged.
  /// </summary>
  private void SetMovementPreset( MovementPreset eMovementPreset )
  {
    switch ( eMovementPreset )
    {
      case MovementPreset.Run:
        SetAnimatorMovementAndSpeed( 1.0f, 1.0f );
        break;
      case MovementPreset.Idle:
        SetAnimatorMovementAndSpeed( 0.0f, 1.0f );
        fSneakModifierAnimator = 1.0f;
        break;
      case MovementPreset.Walk:
        SetAnimatorMovementAndSpeed( 0.0f, 1.0f );
        fSneakModifierAnimator = 1.0f;
        break;
    }
  }

  /// <summary>
  /// Portals the open.
  /// </summary>
  public bool PortalOpen( Portal cPortal )
  {
    bool bObeyPortal = true;
    if ( SmartSplineController.BezierSplineGO != cPortal.m_cBezierSplineGOController.BezierSplineGO )
    {
      bObeyPortal = false;
    }
    else if ( CheckForEdgeBetweenPlayerControllers( cPortal.m_cBezierSplineGOController, 0.5f ) )
    {
      bObeyPortal = false;
    }
    else if ( CheckForWall( cPortal.transform, 1.0f ) )
    {
      bObeyPortal = false;
    }

    if ( bObeyPortal )
    {
      m_cTargetPortal = cPortal;
      m_sDisturbedEventInfo.cTarget = cPortal.transform;
      m_sDisturbedEventInfo.eWordSpoken = Ear2.Word.None;

      m_queueExitState.Clear();
      m_queueExitState.Enqueue( ExitState.GoToPortal );

      return true;
    }
    else
    {
      return false;
    }
  }

  /// <summary>
  /// Portals the closed.
  /// </summary>
  public void PortalClosed( )
  {
    m_sDisturbedEventInfo.cTarget = null;
    m_sDisturbedEventInfo.eWordSpoken = Ear2.Word.None;
    m_cTargetPortal = null;

        if ( App.abe.HasFollower( this.transform ) )
        {
          App.abe.RemoveFollower( this.transform );
        }

    m_bFollowing = false;

    GoToWork( true, true );
  }

  /// <summary>
  /// Disturbed by portal
  /// </summary>
  private bool DisturbedByPortal( )
  {
    if ( m_cTargetPortal != null )
    {
      m_sDisturbedEventInfo.cTarget = m_cTargetPortal.transform;
      m_sDisturbedEventInfo.eWordSpoken = Ear2.Word.None;
      return true;
    }

    return false;
  }

  // Beaten
  public void Beaten( Slig cSlig )
  {
    m_cSligBeatingMe = cSlig;

    m_cUpperBodyControl.CancelRandomisations();

    if ( IsFacing( m_cSligBeatingMe.transform ) )
    {
      SetState( JAWStateMachine.SMStates.MudokonSlaveBrainlessBeatenFront );
    }
    else
    {
      SetState( JAWStateMachine.SMStates.MudokonSlaveBrainlessBeatenBack );
    }
  }

  /// <summary>
  /// Needs m_cPassengerMarkerInfo set. It compares the two spline distances, so 10.08 against 10.0
  /// is in range with the default 0.1 and 10.2 is not.
  /// </summary>
  private bool PassengerMarkerInRange( )
  {
    if ( Mathf.Abs( SmartSplineController.m_position.DistanceFromStart - m_cPassengerMarkerInfo.m_cController.m_position.DistanceFromStart ) <= m_fPassengerMarkerStopRange )
    {
      return true;
    }

    return false;
  }

  /// <summary>
  /// Goes to elevator
  /// </summary>
  private void GoToElevator( )
  {
    Abe cAbeReference = App.getInstance().m_Abe;

    // if Abe isn't walking onto an elevator then return to Follow
    if ( cAbeReference.ElevatorTransform == null )
    {
      GoToFollow();
      return;
    }

    Elevator cAbeElevatorReference = cAbeReference.ElevatorTransform.GetComponent<Elevator>();

    // if Abe just left a different elevator then return to Work
    if ( m_cLiftHitTransform != cAbeReference.m_cLiftHitTransform )
    {
      // if Abe starts floating (eg. respawn) then Abe departed the elevator
      if ( App.abe.MovedOffOnElevator() )
      {
        GoToWork( false, false );
        return;
      }

      // ...or if Abe hasn't reached the new elevator yet
      else if ( !App.abe.WaitingOnElevator() )
      {
        // then return to Follow
        GoToFollow();
        return;
      }
    }

    if ( OnSameLayer( cAbeReference.transform ) && TargetOnSameFloor( cAbeReference ) )
    {
      // Keeps a marker already claimed; only asks the elevator for one, filled by ref, when none
      // is held.
      if ( m_cPassengerMarkerInfo != null || cAbeElevatorReference.GetPassengerMarkerInfo( ref m_cPassengerMarkerInfo ) )
      {
        if ( PassengerMarkerInRange() )
        {
          // in range, start lift
          SetState( JAWStateMachine.SMStates.MudokonSlaveFollowElevatorRide, false );
        }
        else
        {
          // if facing the passenger marker, move onto passenger marker
          if ( IsFacing( m_cPassengerMarkerInfo.m_cPassengerMarker ) )
          {
            SetState( JAWStateMachine.SMStates.MudokonSlaveFollowElevatorCentre, false );
          }
          else
          {
            // if not facing the passenger marker, turn to face, then do the above
            SetState( JAWStateMachine.SMStates.MudokonSlaveBrainlessTurn );
            // The elevator logic runs again once the turn settles, then walks onto the marker.
            m_queueExitState.Enqueue( ExitState.GoToElevator );
          }
        }
      }
      else
      {
        // if a passenger marker isn't available return to work
        GoToWork( false, false );
      }
    }
    else
    {
      // not on the same layer or floor as target, return to work
      GoToWork( false, false );
    }
  }

  /// <summary>
  /// Goes to portal
  /// </summary>
  private void GoToPortal( )
  {
    m_cUpperBodyControl.CancelRandomisations();

    // Upper-body randomisation is cancelled first so it can't fight the leap or turn.
    if ( m_cTargetPortal.IsOpen )
    {
      if ( SmartSplineController.BezierSplineGO == m_cTargetPortal.m_cBezierSplineGOController.BezierSplineGO )
      {
        // can execute portal
        if ( IsFacing( m_cTargetPortal.transform ) )
        {
          if ( Mathf.Abs( SmartSplineController.m_position.DistanceFromStart - m_cTargetPortal.m_cBezierSplineGOController.m_position.DistanceFromStart ) <= m_fPortalLeapDistance )
          {
            AkSoundEngine.PostEvent( "Play_vox_mudslave_escape", this.gameObject );
            SetState( JAWStateMachine.SMStates.MudokonSlaveBrainlessLeap, false );
          }
          else
          {
            SetState( JAWStateMachine.SMStates.MudokonSlavePortalRun, false );
          }
        }
        else
        {
          // turn around
          SetState( JAWStateMachine.SMStates.MudokonSlaveBrainlessTurn );
          m_queueExitState.Enqueue( ExitState.GoToPortal );
        }
      }
      else
      {
        // different floor, do nothing
      }
    }
    else
    {
      if ( IsFacing( m_cTargetPortal.transform ) )
      {
        // wait
        SetState( JAWStateMachine.SMStates.MudokonSlavePortalWait, false );
      }
      else
      {
        // turn around
        SetState( JAWStateMachine.SMStates.MudokonSlaveBrainlessTurn );
        // The closed-portal turn queues PortalWait on the state machine's own queue rather than
        // the exit queue, so after turning the slave simply waits.
        EnqueueState( JAWStateMachine.SMStates.MudokonSlavePortalWait );
      }
    }
  }

  /// <summary>
  /// Posts the voice event for m_eGamespeakSFX on this object; None posts nothing.
  /// </summary>
  private void MudokonSlaveGamespeak( )
  {
    switch ( m_eGamespeakSFX )
    {
      case GamespeakSFX.Greet:
        AkSoundEngine.PostEvent( "Play_vox_mudslave_greet", this.gameObject );
        break;
      case GamespeakSFX.GreetAnnoyed:
        AkSoundEngine.PostEvent( "Play_vox_mudslave_veryannoyedgreet", this.gameObject );
        break;
      case GamespeakSFX.WaitPositive:
        AkSoundEngine.PostEvent( "Play_vox_mudslave_positive_wait", this.gameObject );
        break;
      case GamespeakSFX.FollowPositive:
        AkSoundEngine.PostEvent( "Play_vox_mudslave_followPos", this.gameObject );
        break;
      case GamespeakSFX.FollowNegative:
        AkSoundEngine.PostEvent( "Play_vox_mudslave_followNeg", this.gameObject );
        break;
      case GamespeakSFX.Laugh:
        AkSoundEngine.PostEvent( "Play_vox_mudslave_laugh", this.gameObject );
        break;
      case GamespeakSFX.FartResponse:
        AkSoundEngine.PostEvent( "Play_vox_mudslave_fart_response", this.gameObject );
        break;
      case GamespeakSFX.Angry:
        AkSoundEngine.PostEvent( "Play_vox_mudslave_angry", this.gameObject );
        break;
    }
  }

  /// <summary>
  /// Processes the exit state
  /// </summary>
  private void ProcessExitState( ExitState eExitState )
  {
    switch ( eExitState )
    {
      case ExitState.GoToAbeCorpse:
        GoToAbeCorpse();
        break;
      case ExitState.GoToElevator:
        GoToElevator();
        break;
      case ExitState.GoToFollow:
        GoToFollow();
        break;
      case ExitState.GoToGamespeak:
        GoToGamespeak();
        break;
      case ExitState.GoToPortal:
        GoToPortal();
        break;
    }
  }

  /// <summary>
  /// Does gamespeak Fart outcome.
  /// </summary>
  private void DoFartOutcome( )
  {
    int nPercent = UnityEngine.Random.Range( 0, 101 );
    if ( nPercent <= m_nFartResponseChance )
    {
      // Laugh
      DoLaugh();
    }
    else
    {
      // Stunned
      m_eGamespeakResponse = GamespeakResponse.Laugh;
      m_eGamespeakSFX = GamespeakSFX.FartResponse;
      GoToGamespeak();
      m_queueExitState.Enqueue( ExitState.GoToFollow );
    }
  }

  // Does a laugh response - useful as a fallback for anything that Mudokons don't know how to deal with
  private void DoLaugh( )
  {
    m_eGamespeakResponse = GamespeakResponse.Laugh;
    m_eGamespeakSFX = GamespeakSFX.Laugh;
    GoToGamespeak();
    m_queueExitState.Enqueue( ExitState.GoToFollow );
  }

  /// <summary>
  /// Goes to gamespeak
  /// </summary>
  private void GoToGamespeak( )
  {
    if ( Dead )
    {
      return;
    }

    // if facing abe then start gamespeak state, otherwise turn first
    if ( IsFacing( App.abe.transform ) )
    {
      SetState( JAWStateMachine.SMStates.MudokonSlaveBrainlessGamespeak );
    }
    else
    {
      SetState( JAWStateMachine.SMStates.MudokonSlaveBrainlessTurn );
      EnqueueExitStateToFront( ExitState.GoToGamespeak );
    }
  }

  /// <summary>
  /// The must-drop flag mirrors whether the slave was waiting at a death drop. The rest only runs
  /// when not already following: it either starts the response pause or, with no pause configured,
  /// arms the voice delay and moves at once.
  /// </summary>
  private void DoFollowMeOutcome( )
  {
    if ( m_bWaitingAtDeathDrop )
    {
      m_bMustDrop = true;
    }
    else
    {
      m_bMustDrop = false;
    }

    if ( !m_bFollowing )
    {
      m_bFollowing = true;
      m_FollowResponseType = FollowResponseType.Follow;
      if ( m_fFollowResponseDelay > 0.0f )
      {
        m_fFollowResponseTime = m_fFollowResponseDelay;
      }
      else
      {
        m_fFollowResponseVoiceTime = m_fFollowMeVoiceResponseDelay;
        GoToFollow();
      }
    }
  }

  /// <summary>
  /// Reports a drop just ahead. A point one step along the spline in the facing direction is raised
  /// to head height (feet plus controller height) and a ray is cast straight down against the floor
  /// layers. No floor hit at any depth counts as a drop.
  /// </summary>
  private bool CheckForDeathDrop( )
  {
    Vector3 vecCheckCentre = Vector3.zero;
    if ( FacingRight )
    {
      vecCheckCentre = SmartSplineController.CalculatePointAlongSpline( 1 );
    }
    else
    {
      vecCheckCentre = SmartSplineController.CalculatePointAlongSpline( -1 );
    }
    vecCheckCentre.y = transform.position.y + m_cCharacterController.height;

    RaycastHit cRaycastHit;
    if ( !Physics.Raycast( vecCheckCentre, -Vector3.up, out cRaycastHit, Mathf.Infinity, PhysicsMasks.FloorLayerMask ) )
    {
      return true;
    }

    return false;
  }

  /// <summary>
  /// Goes to follow.
  /// </summary>
  private bool GoToFollow( )
  {
    bool bFollowTargetNotOnScreen = false;

    if ( Dead )
    {
      return false;
    }

    // A cargo elevator is excluded here; cargo lifts go through EvacuateElevator instead.
    if ( App.abe.WaitingOnElevator() || App.abe.MovedOffOnElevator() )
    {
      if ( App.abe.CargoElevatorComponent == null )
      {
        GoToElevator();
        return false;
      }
    }

    Abe cAbeReference = App.getInstance().m_Abe;

    if ( !m_bFollowing )
    {
      // if Abe reappears while waiting then reinit to wait state
      SetState( JAWStateMachine.SMStates.MudokonSlaveFollowWait, false );
    }
    else
    {
      // if Abe is gone (during respawn) then idle and return
      if ( App.abe.m_bRespawning )
      {
        SetState( JAWStateMachine.SMStates.MudokonSlaveFollowIdle, false );
        return false;
      }

      // Registering here means every follow decision keeps Abe's follower list current.
      if ( !cAbeReference.HasFollower( transform ) )
      {
        cAbeReference.AddFollower( transform );
      }

      if ( OnSameLayer( cAbeReference.transform ) )
      {
        if ( IsFacing( m_cLookAtTarget ) )
        {
          // A wall in the look-ahead range overrides distance checks, so the slave idles even if
          // Abe is far away.
          if ( CheckForWall( m_fFollowWallEdgeCheckRange, 1.0f, false ) )
          {
            SetState( JAWStateMachine.SMStates.MudokonSlaveFollowIdle, false );
            bFollowTargetNotOnScreen = true;
          }
          else if ( m_cFollowTarget == App.abe.transform )
          {
            bool bFollowTargetWouldBreachDeathDrop = CheckForDeathDrop();

            // Normal case: stop at a death drop and mark this slave and every follower of Abe as
            // waiting there, so the next Follow Me can set m_bMustDrop.
            if ( !m_bMustDrop )
            {
              if ( FollowTargetOutOfRange( m_fFollowRange ) && !bFollowTargetWouldBreachDeathDrop )
              {
                // run, and stop when within follow range of Abe
                SetState( JAWStateMachine.SMStates.MudokonSlaveFollowMovement, false );
              }
              else
              {
                // if at the death drop, wait for message from Abe to drop
                if ( bFollowTargetWouldBreachDeathDrop )
                {
                  m_bWaitingAtDeathDrop = true;
                  for ( int i = 0; i < App.abe.Followers.Count; i++ )
                  {
                    MudokonSlave cMudokonSlave = App.abe.Followers[i].GetComponent<MudokonSlave>();
                    if ( cMudokonSlave != null )
                    {
                      cMudokonSlave.m_bWaitingAtDeathDrop = true;
                    }
                  }
                }
                else
                {
                  m_bWaitingAtDeathDrop = false;
                }

                SetState( JAWStateMachine.SMStates.MudokonSlaveFollowIdle, false );
              }
            }
            else
            {
              // Must-drop case: the death drop is ignored and only range decides, so the slave
              // runs off the edge after Abe.
              if ( FollowTargetOutOfRange( m_fFollowRange ) )
              {
                // then run, and stop when within follow range of Abe
                SetState( JAWStateMachine.SMStates.MudokonSlaveFollowMovement, false );
              }
              else
              {
                SetState( JAWStateMachine.SMStates.MudokonSlaveFollowIdle, false );
              }
            }
          }
          else if ( FollowTargetOutOfRange( m_fFollowMudRange ) || m_cFollowTarget.GetComponent<MudokonSlave>().m_bMustDrop )
          {
            // run, and stop when within follow range of Mud
            SetState( JAWStateMachine.SMStates.MudokonSlaveFollowMovement, false );
          }
          else
          {
            SetState( JAWStateMachine.SMStates.MudokonSlaveFollowIdle, false );
          }
        }
        else
        {
          // The follow logic runs again once the turn settles.
          GoToTurn();
          m_queueExitState.Enqueue( ExitState.GoToFollow );
        }
      }
      else
      {
        // if not on the same layer as Abe then wait, but stay with followers
        SetState( JAWStateMachine.SMStates.MudokonSlaveFollowWait, false );
      }
    }

    return bFollowTargetNotOnScreen;
  }

    /// <summary>
    /// Goes to work
    /// </summary>
    private void GoToWork( bool bForceCleanFloor = false, bool bForceReinit = false )
  {
    AkSoundEngine.PostEvent( "Play_vox_mudslave_returntoidle", this.gameObject );

    m_bFollowing = false;

    // stop following Abe, if currently following
    Abe cAbeReference = App.getInstance().m_Abe;
    if ( cAbeReference.HasFollower( transform ) ) cAbeReference.RemoveFollower( transform );

    m_eBrain = MudokonSlaveBrain.Work;
    if ( bForceCleanFloor || !AtInitialPosition() )
    {
      // stand up, then start clean floor state
      if ( bForceReinit )
      {
        ReInitStateMachine( JAWStateMachine.SMStates.MudokonSlaveBrainlessCrouch );
      }
      else
      {
        SetState( JAWStateMachine.SMStates.MudokonSlaveBrainlessCrouch, false );
      }

      // BrainlessCrouchExecute moves to this queued state once the crouched pose settles.
      EnqueueState( JAWStateMachine.SMStates.MudokonSlaveCleanFloor );
    }
    else
    {
      switch ( m_eInitialState )
      {
        case InitialStates.CleanFloor:
          // stand up, then start clean floor state
          if ( bForceReinit )
          {
            ReInitStateMachine( JAWStateMachine.SMStates.MudokonSlaveBrainlessCrouch );
          }
          else
          {
            SetState( JAWStateMachine.SMStates.MudokonSlaveBrainlessCrouch, false );
          }

          EnqueueState( JAWStateMachine.SMStates.MudokonSlaveCleanFloor );
          break;
        case InitialStates.CleanWall:
          if ( bForceReinit )
          {
            ReInitStateMachine( JAWStateMachine.SMStates.MudokonSlaveCleanWallTo );
          }
          else
          {
            SetState( JAWStateMachine.SMStates.MudokonSlaveCleanWallTo, false );
          }
          break;
      }
    }
  }

  /// <summary>
  /// Takes the slave off a cargo elevator. The evacuate state runs until the slave leaves the
  /// elevator's m_slaveCheck bounds.
  /// </summary>
  public void EvacuateElevator( CargoElevator cargoElevator )
  {
    m_cargoElevator = cargoElevator;
    ReInitStateMachine( JAWStateMachine.SMStates.MudokonSlaveFollowElevatorEvacuate );
  }

  /// <summary>
  /// Abe's closest facing slave wins. A non-facing slave counts only when no slave faces Abe, so at
  /// most one slave answers a Hello.
  /// </summary>
  private bool ClosestMudokonToAbe( )
  {
    if ( App.abe.m_ClosestFacingMudokonSlave == this )
    {
      return true;
    }

    if ( App.abe.m_ClosestFacingMudokonSlave != null )
    {
      return false;
    }

    return ( App.abe.m_ClosestNoneFacingMudokonSlave == this );
  }

  // this should handle killing gamespeak heard if not seen for example
  private void CheckGamespeakEvent( EventEar.Event eGamespeakEvent )
  {
    if ( IsCharacterControllerOnScreen || App.abe.HasFollower( transform ) )
    {
      // when on screen...

      // if event not already heard, heard it, and not ally/enemy gamespeak...
      if ( !GamespeakWasHeard( eGamespeakEvent ) && EventEar.GetInstance().CheckEvent( eGamespeakEvent ) )
      {
        // Store event heard
        List<Transform> vecTransforms = EventEar.GetInstance().GetEventSenders( eGamespeakEvent );
        m_lstGamespeakHeard.Add( new GamespeakEventHeardData( vecTransforms[0], eGamespeakEvent ) );
      }
    }
    else
    {
      // if off screen remove any heard gamespeak from list and consider the event null
      m_lstGamespeakHeard.Clear();
    }
  }

  // return who sent the specified gamespeak event
  private Transform GetGamespeakSender( EventEar.Event eGamespeakEvent )
  {
    for ( int i = 0; i < m_lstGamespeakHeard.Count; i++ )
    {
      if ( m_lstGamespeakHeard[i].m_eEvent == eGamespeakEvent )
      {
        return m_lstGamespeakHeard[i].m_cSender;
      }
    }

    return null;
  }

  /// <summary>
  /// Checks all the Gamespeak events.
  /// </summary>
  private void CheckForGamespeakEvents( )
  {
    EventEar cEventEar = EventEar.GetInstance();
    if ( IsCharacterControllerOnScreen || App.abe.HasFollower( transform ) )
    {
      // when on screen...

      // if closest facing Mudokon to Abe, event not already heard, and event heard...
      if ( ClosestMudokonToAbe() && !GamespeakWasHeard( EventEar.Event.AbeHello ) && cEventEar.CheckEvent( EventEar.Event.AbeHello ) )
      {
        // Store event heard
        List<Transform> vecTransforms = cEventEar.GetEventSenders( EventEar.Event.AbeHello );
        m_lstGamespeakHeard.Add( new GamespeakEventHeardData( vecTransforms[0], EventEar.Event.AbeHello ) );
      }

      // Abe AllOYa
      if ( !GamespeakWasHeard( EventEar.Event.AbeAllOYa ) && cEventEar.CheckEvent( EventEar.Event.AbeAllOYa ) )
      {
        // Store event heard
        List<Transform> vecTransforms = cEventEar.GetEventSenders( EventEar.Event.AbeAllOYa );
        m_lstGamespeakHeard.Add( new GamespeakEventHeardData( vecTransforms[0], EventEar.Event.AbeAllOYa ) );
      }

      // Abe FollowMe
      if ( !GamespeakWasHeard( EventEar.Event.AbeFollowMe ) && cEventEar.CheckEvent( EventEar.Event.AbeFollowMe ) )
      {
        // Store event heard
        List<Transform> vecTransforms = cEventEar.GetEventSenders( EventEar.Event.AbeFollowMe );
        m_lstGamespeakHeard.Add( new GamespeakEventHeardData( vecTransforms[0], EventEar.Event.AbeFollowMe ) );
      }

      // Abe Wait
      if ( !GamespeakWasHeard( EventEar.Event.AbeWait ) && cEventEar.CheckEvent( EventEar.Event.AbeWait ) )
      {
        // Store event heard
        List<Transform> vecTransforms = cEventEar.GetEventSenders( EventEar.Event.AbeWait );
        m_lstGamespeakHeard.Add( new GamespeakEventHeardData( vecTransforms[0], EventEar.Event.AbeWait ) );
      }

      // Abe Fart
      if ( !GamespeakWasHeard( EventEar.Event.AbeFart ) && cEventEar.CheckEvent( EventEar.Event.AbeFart ) )
      {
        // Store event heard
        List<Transform> vecTransforms = cEventEar.GetEventSenders( EventEar.Event.AbeFart );
        m_lstGamespeakHeard.Add( new GamespeakEventHeardData( vecTransforms[0], EventEar.Event.AbeFart ) );
      }

      // Abe Laugh
      if ( !GamespeakWasHeard( EventEar.Event.AbeLaugh ) && cEventEar.CheckEvent( EventEar.Event.AbeLaugh ) )
      {
        // Store event heard
        List<Transform> vecTransforms = cEventEar.GetEventSenders( EventEar.Event.AbeLaugh );
        m_lstGamespeakHeard.Add( new GamespeakEventHeardData( vecTransforms[0], EventEar.Event.AbeLaugh ) );
      }

      // Abe Whistle 1
      if ( !GamespeakWasHeard( EventEar.Event.AbeWhistle1 ) && cEventEar.CheckEvent( EventEar.Event.AbeWhistle1 ) )
      {
        // Store event heard
        List<Transform> vecTransforms = cEventEar.GetEventSenders( EventEar.Event.AbeWhistle1 );
        m_lstGamespeakHeard.Add( new GamespeakEventHeardData( vecTransforms[0], EventEar.Event.AbeWhistle1 ) );
      }

      // Abe Whistle 2
      if ( !GamespeakWasHeard( EventEar.Event.AbeWhistle2 ) && cEventEar.CheckEvent( EventEar.Event.AbeWhistle2 ) )
      {
        // Store event heard
        List<Transform> vecTransforms = cEventEar.GetEventSenders( EventEar.Event.AbeWhistle2 );
        m_lstGamespeakHeard.Add( new GamespeakEventHeardData( vecTransforms[0], EventEar.Event.AbeWhistle2 ) );
      }

      // Slig LookOut
      if ( !GamespeakWasHeard( EventEar.Event.SligLookOut ) && cEventEar.CheckEvent( EventEar.Event.SligLookOut ) )
      {
        // Store event heard
        List<Transform> vecTransforms = cEventEar.GetEventSenders( EventEar.Event.SligLookOut );
        m_lstGamespeakHeard.Add( new GamespeakEventHeardData( vecTransforms[0], EventEar.Event.SligLookOut ) );
      }
    }
    else
    {
      // if off screen remove any heard gamespeak from list then consider the event null
      m_lstGamespeakHeard.Clear();
    }
  }

  // check for gamespeak event heard
  private bool GamespeakWasHeard( EventEar.Event eGamespeakEvent )
  {
    for ( int i = 0; i < m_lstGamespeakHeard.Count; i++ )
    {
      if ( m_lstGamespeakHeard[i].m_eEvent == eGamespeakEvent )
      {
        return true;
      }
    }

    return false;
  }

  // Mark the gamespeak processed, store the word spoken, and mark the HelloGamespeak counter for multi-hellos
  private void GamespeakOutcomeProcessed( EventEar.Event eGamespeakEventProcessed, bool bWasHelloOrAllOYa )
  {
    switch ( eGamespeakEventProcessed )
    {
      case EventEar.Event.AbeAllOYa:
        m_sDisturbedEventInfo.eWordSpoken = Ear2.Word.AbeAllOYa;
        break;
      case EventEar.Event.AbeHello:
        m_sDisturbedEventInfo.eWordSpoken = Ear2.Word.AbeHello;
        break;
      case EventEar.Event.AbeFollowMe:
        m_sDisturbedEventInfo.eWordSpoken = Ear2.Word.AbeFollowMe;
        break;
      case EventEar.Event.AbeWait:
        m_sDisturbedEventInfo.eWordSpoken = Ear2.Word.AbeWait;
        break;
      case EventEar.Event.AbeFart:
        m_sDisturbedEventInfo.eWordSpoken = Ear2.Word.AbeFart;
        break;
      case EventEar.Event.AbeLaugh:
        m_sDisturbedEventInfo.eWordSpoken = Ear2.Word.AbeLaugh;
        break;
      case EventEar.Event.AbeWhistle1:
        m_sDisturbedEventInfo.eWordSpoken = Ear2.Word.AbeWhistle1;
        break;
      case EventEar.Event.AbeWhistle2:
        m_sDisturbedEventInfo.eWordSpoken = Ear2.Word.AbeWhistle2;
        break;
      case EventEar.Event.SligLookOut:
        m_sDisturbedEventInfo.eWordSpoken = Ear2.Word.SligLookOut;
        // Must run before the list is cleared below, because the sender is looked up in it.
        m_cShootingSlig = GetGamespeakSender( EventEar.Event.SligLookOut ).GetComponent<Slig>();
        break;
    }

    m_lstGamespeakHeard.Clear();

    if ( bWasHelloOrAllOYa )
    {
      m_nConsecutiveHellos++;
    }
    else
    {
      m_nConsecutiveHellos = 0;
    }
  }

  /// <summary>
  /// True only when the event was posted and this slave's position lies inside the camera viewport,
  /// 0 to 1 on both x and y; a viewport point of (1.2, 0.5) fails. On success the disturbance is
  /// aimed at Abe.
  /// </summary>
  private bool EventEarEventRegistered( EventEar.Event eEvent )
  {
    if ( EventEar.GetInstance().CheckEvent( eEvent ) )
    {
      Vector3 vecViewportPosition = App.getInstance().m_AbeCam.cCamera.WorldToViewportPoint( this.transform.position );
      if ( vecViewportPosition.x >= 0.0f && vecViewportPosition.x <= 1.0f )
      {
        if ( vecViewportPosition.y >= 0.0f && vecViewportPosition.y <= 1.0f )
        {
          m_sDisturbedEventInfo.cTarget = App.abe.transform;
          m_sDisturbedEventInfo.eWordSpoken = Ear2.Word.None;

          return true;
        }
      }
    }

    return false;
  }

  /// <summary>
  /// Abe is dead.
  /// </summary>
  private bool AbeDead( )
  {
    if ( !Dead )
    {
      if ( OnSameLayer( App.GetPlayerTransform() ) && OnSameFloor( App.GetPlayerTransform() ) )
      {
        if ( ClosestMudokonToAbe() && !CheckForWall( App.GetPlayerTransform(), 1.0f ) )
        {
          float fDistanceToEdge = 0.0f;
          // The edge check spans the straight-line distance to Abe, so an edge anywhere between
          // them rules the slave out.
          if ( !CheckForEdgeBetweenPlayerControllerAndDisplacement( Vector3.Distance( transform.position, App.GetPlayerTransform().position ), 0.5f, out fDistanceToEdge ) )
          {
            m_bAbeDeadCleaning = true;

            // Abe is in the same surface group and the same floor (use Smart Spline) so retrieve corpse
            if ( m_eCurrentState == JAWStateMachine.SMStates.MudokonSlaveCleanFloor )
            {
              if ( IsFacing( App.GetPlayerTransform() ) )
              {
                ReInitStateMachine( JAWStateMachine.SMStates.MudokonSlaveBrainlessUncrouch );
              }
              else
              {
                ReInitStateMachine( JAWStateMachine.SMStates.MudokonSlaveBrainlessUncrouchTurn );
              }

              // The queue is cleared so earlier pending actions can't run before the walk to the
              // corpse.
              m_queueExitState.Clear();
              m_queueExitState.Enqueue( ExitState.GoToAbeCorpse );
            }
            else if ( m_eCurrentState == JAWStateMachine.SMStates.MudokonSlaveCleanWall )
            {
              m_sDisturbedEventInfo.cTarget = App.GetPlayerTransform();
              ReInitStateMachine( JAWStateMachine.SMStates.MudokonSlaveCleanWallFrom );

              m_queueExitState.Clear();
              m_queueExitState.Enqueue( ExitState.GoToAbeCorpse );
            }
            else
            {
              GoToAbeCorpse();
            }

            return true;
          }
        }
      }

      // Abe is either a different surface group or floor so go to work
      if ( m_eBrain != MudokonSlaveBrain.Work )
      {
        GoToWork( true, true );
      }
    }

    return false;
  }

  /// <summary>
  /// Within 1.1 units of the body the slave starts cleaning the floor there. Otherwise it walks
  /// toward the body, turning first if needed, and gives up and returns to work when an obstacle
  /// blocks the way.
  /// </summary>
  private void GoToAbeCorpse( )
  {
    m_bAbeDeadCleaning = true;

    if ( TransformUtilities.TransformInRange( transform, App.GetPlayerTransform(), 1.1f ) )
    {
      // ready to clean up corpse
      GoToWork( true, false );
    }
    else
    {
      if ( IsFacing( App.GetPlayerTransform() ) )
      {
        ReInitStateMachine( JAWStateMachine.SMStates.MudokonSlaveWalkToAbeCorpse );
      }
      else
      {
        ReInitStateMachine( JAWStateMachine.SMStates.MudokonSlaveBrainlessTurn );
        m_queueExitState.Clear();
        m_queueExitState.Enqueue( ExitState.GoToAbeCorpse );
      }

      if ( CheckForObstacle() )
      {
        GoToWork( false, false );
      }
    }
  }

  /// <summary>
  /// Reports Abe walking into a wall, seen while this slave is on screen.
  /// </summary>
  private bool AbeHitWall( )
  {
    return EventEarEventRegistered( EventEar.Event.AbeHitWall );
  }

  /// <summary>
  /// Reports the end of a slig possession, seen while this slave is on screen.
  /// </summary>
  private bool SligPossessionEnded( )
  {
    return EventEarEventRegistered( EventEar.Event.SligPossessionEnded );
  }

  // when the slog has mauled me, and I have my head up cleaning the floor
  // reinit to crouch so I will pop up again after the slog goes off camera
  public void KilledBySlog( )
  {
    if ( State == States.CleanFloor )
      ReInitStateMachine( JAWStateMachine.SMStates.MudokonSlaveGetUpForKillBySlog );
  }

  /// <summary>
  /// Sets the animator flag.
  /// </summary>
  /// <param name="eAnimatorFlag">The animator flag.</param>
  private void SetAnimatorFlag( AnimatorFlag eAnimatorFlag )
  {
    ClearAnimatorFlags();

    if ( eAnimatorFlag != AnimatorFlag.None )
    {
      m_cAnimator.SetTrigger( eAnimatorFlag.ToString() );
    }
  }

  /// <summary>
  /// Clears the animator flags.
  /// </summary>
  private void ClearAnimatorFlags()
  {
    for ( int i = 0; i < m_astrAnimatorFlags.Length; i++ )
    {
      m_cAnimator.SetBool( m_astrAnimatorFlags[i], false );
    }
  }

  /// <summary>
  /// Stores the state.
  /// </summary>
  /// <returns>The state.</returns>
  override public bool StoreState( )
  {
    ObjectState = new MudokonSlaveObjectState();

    // set the reference to your subclass object state
    MudokonSlaveObjectState cState = ( ObjectState as MudokonSlaveObjectState );

    cState.m_savedBrain = m_eBrain;
    cState.m_savedFollowWaitTimerState = SaveTimerState( m_cFollowWaitTimer );
    cState.m_savedFollowing = m_bFollowing;
    cState.m_savedTargetPortalReference = GetPortalReference( m_cTargetPortal );
    cState.m_savedStoppedOnEdge = m_stoppedOnEdge;
    cState.m_savedSlaveCargoElevatorReference = GetCargoElevatorReference( m_cargoElevator );
    // ToArray keeps FIFO order, so RestoreState can enqueue the values back in the same order.
    cState.m_savedExitStateQueue = m_queueExitState.ToArray();
    cState.m_savedGamespeakResponseState = SaveTimerState( m_cGamespeakResponseTimer );
    cState.m_savedTimerRunning = m_bTimerRunning;
    cState.m_savedCowerTimerState = SaveTimerState( m_cCowerTimer );
    cState.m_savedSligBeatingMeReference = GetSligReference( m_cSligBeatingMe );
    cState.m_savedGamespeakResponse = m_eGamespeakResponse;
    cState.m_savedDisturbedEventInfoState = SaveDisturbedEventInfoState( m_sDisturbedEventInfo );
    cState.m_savedBeingBeaten = m_bBeingBeaten;
    if ( m_cPassengerMarkerInfo != null )
    {
      cState.m_savedElevtorReference = GetElevatorReference( m_cPassengerMarkerInfo.m_cElevator );
      cState.m_savedPassangerMarkerReference = m_cPassengerMarkerInfo.m_iMarkerNumber;
    }
    cState.m_savedWorkRandomSFXTimer = SaveTimerState( m_cWorkRandomSFXTimer );
    cState.m_savedConsecutiveHellos = m_nConsecutiveHellos;
    cState.m_savedGamespeakSFX = m_eGamespeakSFX;
    cState.m_savedRescued = m_bRescued;

    cState.m_savedAnimatorMovement = m_fMovementAnimator;
    cState.m_savedAnimatorSneakModifier = m_fSneakModifierAnimator;
    cState.m_savedChangeToSneakIdle = m_bChangeToSneakIdle;
    cState.m_savedChangeIdleTimerState = SaveTimerState( m_cChangeIdleTimer );
    cState.m_savedRandomiseCleanWallTimerState = SaveTimerState( m_cRandomiseCleanWallTimer );
    cState.m_savedRandomiseCleanFloorTimerState = SaveTimerState( m_cRandomiseCleanFloorTimer );
    cState.m_bSavedWillStopCowering = m_bWillStopCowering;
    cState.m_nSavedShootingSligReference = GetSligReference( m_cShootingSlig );
    cState.m_bSavedAbeDeadCleaning = m_bAbeDeadCleaning;
    cState.m_cSavedChokeDelayTimer = SaveTimerState( m_cChokeDelayTimer );
    cState.m_bSavedReactedToFart = m_bReactedToFart;
    cState.m_bSavedMustDrop = m_bMustDrop;
    cState.m_bSavedWaitingAtDeathDrop = m_bWaitingAtDeathDrop;

    foreach ( GamespeakEventHeardData sGamespeakEventHeardData in m_lstGamespeakHeard )
    {
      cState.m_lstSavedGamespeakEventHeardData.Add( new GamespeakEventHeardDataState( sGamespeakEventHeardData ) );
    }

    base.StoreState();
    return true;
  }

  /// <summary>
  /// Restores the state.
  /// </summary>
  public override void RestoreState( bool bForceRestore = false )
  {
    MudokonSlaveObjectState cState = ( ObjectState as MudokonSlaveObjectState );

    // blat by default when restored, unless rescued or alive on respawn
    if ( !bForceRestore && WillResetOnLevelLoad() && cState.m_savedHealth > 0 && !cState.m_savedRescued )
    {
      return;
    }

    base.RestoreState( true );

    m_eBrain = cState.m_savedBrain;

    RestoreTimerState( cState.m_savedFollowWaitTimerState, ref m_cFollowWaitTimer );

    m_bFollowing = cState.m_savedFollowing;
    m_cTargetPortal = GetPortal( cState.m_savedTargetPortalReference );
    m_stoppedOnEdge = cState.m_savedStoppedOnEdge;
    m_cargoElevator = GetCargoElevator( cState.m_savedSlaveCargoElevatorReference );

    m_queueExitState.Clear();
    foreach ( ExitState eExitState in cState.m_savedExitStateQueue )
    {
      m_queueExitState.Enqueue( eExitState );
    }

    RestoreTimerState( cState.m_savedGamespeakResponseState, ref m_cGamespeakResponseTimer );
    m_bTimerRunning = cState.m_savedTimerRunning;

    RestoreTimerState( cState.m_savedCowerTimerState, ref m_cCowerTimer );

    m_cSligBeatingMe = GetSlig( cState.m_savedSligBeatingMeReference );

    m_eGamespeakResponse = cState.m_savedGamespeakResponse;
    RestoreDisturbedEventInfoState( cState.m_savedDisturbedEventInfoState, ref m_sDisturbedEventInfo );

    m_bBeingBeaten = cState.m_savedBeingBeaten;

    Elevator cElevator = GetElevator( cState.m_savedElevtorReference );
    if ( cElevator != null )
    {
      // The saved marker number indexes the elevator's marker list directly.
      m_cPassengerMarkerInfo = cElevator.m_lstPassengerMarkerInfo[cState.m_savedPassangerMarkerReference];
    }

    RestoreTimerState( cState.m_savedWorkRandomSFXTimer, ref m_cWorkRandomSFXTimer );
    m_nConsecutiveHellos = cState.m_savedConsecutiveHellos;
    m_eGamespeakSFX = cState.m_savedGamespeakSFX;
    m_bRescued = cState.m_savedRescued;

    m_fMovementAnimator = cState.m_savedAnimatorMovement;
    m_fSneakModifierAnimator = cState.m_savedAnimatorSneakModifier;
    m_bChangeToSneakIdle = cState.m_savedChangeToSneakIdle;
    RestoreTimerState( cState.m_savedChangeIdleTimerState, ref m_cChangeIdleTimer );
    RestoreTimerState( cState.m_savedRandomiseCleanWallTimerState, ref m_cRandomiseCleanWallTimer );
    RestoreTimerState( cState.m_savedRandomiseCleanFloorTimerState, ref m_cRandomiseCleanFloorTimer );
    m_bWillStopCowering = cState.m_bSavedWillStopCowering;
    m_cShootingSlig = GetSlig( cState.m_nSavedShootingSligReference );
    m_bAbeDeadCleaning = cState.m_bSavedAbeDeadCleaning;
    RestoreTimerState( cState.m_cSavedChokeDelayTimer, ref m_cChokeDelayTimer );
    m_bReactedToFart = cState.m_bSavedReactedToFart;
    m_bMustDrop = cState.m_bSavedMustDrop;
    m_bWaitingAtDeathDrop = cState.m_bSavedWaitingAtDeathDrop;

    if ( IsActiveInGameplay() )
    {
      m_cAnimator.SetFloat( "fMovement", m_fMovementAnimator );
      m_cAnimator.SetFloat( "fSneakModifier", m_fSneakModifierAnimator );
    }

    // The heard-event list is rebuilt from scratch, so no event pending before the restore is
    // kept.
    m_lstGamespeakHeard.Clear();
    foreach ( GamespeakEventHeardDataState sGamespeakEventHeardState in cState.m_lstSavedGamespeakEventHeardData )
    {
      GamespeakEventHeardData sGamespeakEventHeard = new GamespeakEventHeardData( null, EventEar.Event.None );
      RestoreGamespeakEventHeardData( sGamespeakEventHeardState, ref sGamespeakEventHeard );
      m_lstGamespeakHeard.Add( sGamespeakEventHeard );
    }
  }

  /// <summary>
  /// Updates the state.
  /// </summary>
  /// <returns><c>true</c>, if state was updated, <c>false</c> otherwise.</returns>
  public override bool UpdateState( )
  {
    return StoreState();
  }

  #region MudokonSlaveStates

  #region WalkToAbeCorpse

  /// <summary>
  /// Brain AbeDead at walking pace toward the body.
  /// </summary>
  private void WalkToAbeCorpseEnter( )
  {
    m_eBrain = MudokonSlaveBrain.AbeDead;
    m_eState = States.Movement;
    SetAnimatorFlag( AnimatorFlag.tMovement );
    SetMovementPreset( MovementPreset.Walk );
  }

  /// <summary>
  /// Re-checks the route on an obstacle. Being within 1.1 units, or no longer facing the body (it
  /// has been passed), starts floor cleaning at once. Otherwise the slave keeps the walk blend, out
  /// of run and out of sneak.
  /// </summary>
  private void WalkToAbeCorpseExecute( )
  {
    if ( CheckForObstacle() )
    {
      GoToAbeCorpse();
    }
    else if ( TransformUtilities.TransformInRange( transform, App.GetPlayerTransform(), 1.1f ) )
    {
      // ready to clean up corpse
      GoToWork( true, false );
    }
    else if ( !IsFacing( App.GetPlayerTransform() ) )
    {
      // ready to clean up corpse
      GoToWork( true, false );
    }
    else
    {
      // not ready to clean up corpse
      BlendFromRun( 0.0f );
      BlendFromSneak( 1.0f );
    }
  }

  private void WalkToAbeCorpseExit( )
  {
  }

  #endregion

  #region BrainlessBeat

  private void BrainlessBeatenBackEnter( )
  {
    m_eState = States.BeatenBack;
    SetAnimatorFlag( AnimatorFlag.tBeatenBack );

    // make an impact sound
    AkSoundEngine.PostEvent( "Play_slig_punch_impact", gameObject );
  }

  /// <summary>
  /// Waits until the animator is settled back in the floor-cleaning loop, then lets the slig carry
  /// on and resumes CleanFloor.
  /// </summary>
  private void BrainlessBeatenBackExecute( )
  {
    if ( m_cAnimator.IsInTransition( 0 ) )
    {
      return;
    }

    if ( m_cCurrentStateInfo.nameHash == m_nCleanFloorState )
    {
      // push the Slig back to his post and continue beating
      m_cSligBeatingMe.EnableBeatOutcome();

      // continue beating
      SetState( JAWStateMachine.SMStates.MudokonSlaveCleanFloor, false );
    }
  }

  /// <summary>
  /// Restores the upper-body randomisation that Beaten cancelled.
  /// </summary>
  private void BrainlessBeatenBackExit( )
  {
    m_cUpperBodyControl.EnableRandomisations();
  }

  private void BrainlessBeatenFrontEnter( )
  {
    m_eState = States.BeatenFront;
    SetAnimatorFlag( AnimatorFlag.tBeatenFront );

    // make an impact sound
    AkSoundEngine.PostEvent( "Play_slig_punch_impact", gameObject );
  }

  /// <summary>
  /// Same hand-back as the back-hit variant: wait for the cleaning loop, release the slig, resume
  /// cleaning.
  /// </summary>
  private void BrainlessBeatenFrontExecute( )
  {
    if ( m_cAnimator.IsInTransition( 0 ) )
    {
      return;
    }

    if ( m_cCurrentStateInfo.nameHash == m_nCleanFloorState )
    {
      // push the Slig back to his post and continue beating
      m_cSligBeatingMe.EnableBeatOutcome();

      // continue beating
      SetState( JAWStateMachine.SMStates.MudokonSlaveCleanFloor, false );
    }
  }

  private void BrainlessBeatenFrontExit( )
  {
    m_cUpperBodyControl.EnableRandomisations();
  }

  #endregion

  #region BrainlessCower

  /// <summary>
  /// Restarts the cower timer for the full duration and enters the first cowering phase.
  /// </summary>
  private void BrainlessCowerEnter( )
  {
    m_eState = States.Cower;
    SetAnimatorFlag( AnimatorFlag.tCower );
    // start a cower timer to get out of cowering once the slig has stopped shooting
    m_cCowerTimer.Stop();
    m_cCowerTimer.Start( m_fCowerDuration );
    m_bWillStopCowering = false;
    AkSoundEngine.PostEvent( "Play_vox_mudslave_scared", this.gameObject );    
  }

  /// <summary>
  /// Timing starts only once the cower loop is reached. After the full duration, and only with the
  /// shooting slig's gunshots off, a second random 0.5 to 1.5 second timer starts; when it expires
  /// the slave resumes cleaning the floor. While the slig keeps firing, the slave keeps cowering
  /// past the duration.
  /// </summary>
  private void BrainlessCowerExecute( )
  {
    if ( m_cAnimator.IsInTransition( 0 ) )
    {
      return;
    }

    // performed at least one cower loop
    if ( m_cCurrentStateInfo.nameHash == m_nCowerState )
    {
      // cower for the cower duration
      if ( !m_bWillStopCowering )
      {
        // check if slig has stopped shooting, and the cower time has elapsed
        if ( m_cCowerTimer.State == Timer.TimerState.Expired && !m_cShootingSlig.m_bGunshotsOn )
        {
          m_bWillStopCowering = true;
          m_cCowerTimer.Stop();
          m_cCowerTimer.Start( UnityEngine.Random.Range( 0.5f, 1.5f ) );
        }
      }
      // complete cowering, back to work
      else if ( m_cCowerTimer.State == Timer.TimerState.Expired )
      {
        SetState( JAWStateMachine.SMStates.MudokonSlaveCleanFloor, false );
      }
    }
  }

  private void BrainlessCowerExit( )
  {
  }

  #endregion

  #region BrainlessCrouch

  private void BrainlessCrouchEnter( )
  {
    m_eState = States.Crouch;
    SetAnimatorFlag( AnimatorFlag.tCrouch );
  }

  /// <summary>
  /// Waits for the crouched pose. Queued state machine states take priority over queued exit
  /// actions, and only one is taken per settled frame.
  /// </summary>
  private void BrainlessCrouchExecute( )
  {
    if ( m_cCurrentStateInfo.nameHash == m_nCrouchIdleState && !m_cAnimator.IsInTransition( 0 ) )
    {
      if ( StatesAreQueued )
      {
        NextState();
      }
      else if ( m_queueExitState.Count > 0 )
      {
        ProcessExitState( m_queueExitState.Dequeue() );
      }
    }
  }

  private void BrainlessCrouchExit( )
  {
  }

  #endregion

  #region BrainlessCrouchTurn

  /// <summary>
  /// Turning while crouched lets the rotation leave the spline until the exit callback locks it
  /// again.
  /// </summary>
  private void BrainlessCrouchTurnEnter( )
  {
    m_eState = States.CrouchedTurn;
    SetAnimatorFlag( AnimatorFlag.tCrouchTurn );
    SmartSplineController.RotatingOffSpline = true;
  }

  private void BrainlessCrouchTurnExecute( )
  {
    if ( m_cCurrentStateInfo.nameHash == m_nCrouchIdleState && !m_cAnimator.IsInTransition( 0 ) )
    {
      if ( StatesAreQueued )
      {
        NextState();
      }
      else if ( m_queueExitState.Count > 0 )
      {
        ProcessExitState( m_queueExitState.Dequeue() );
      }
    }
  }

  private void BrainlessCrouchTurnExit( )
  {
    SmartSplineController.RotatingOffSpline = false;
  }

  #endregion

  #region BrainlessFall

  /// <summary>
  /// Keeps the horizontal velocity the slave had when it left the ground. A following slave queues
  /// GoToFollow so it resumes following after landing.
  /// </summary>
  private void BrainlessFallEnter( )
  {
    m_eState = States.Fall;
    SetAnimatorFlag( AnimatorFlag.tFall );

    m_vecFallForwardVelocity = FallVelocity;

    switch ( m_eBrain )
    {
      case MudokonSlaveBrain.Follow:
        m_queueExitState.Enqueue( ExitState.GoToFollow );
        break;
    }
  }

  /// <summary>
  /// Switches to landing on the first grounded frame.
  /// </summary>
  private void BrainlessFallExecute( )
  {
    if ( m_bOnGround )
    {
      SetState( JAWStateMachine.SMStates.MudokonSlaveBrainlessLand, false );
    }
  }

  /// <summary>
  /// Kill reads this flag for death-plane deaths, so it is only cleared once the fall state ends.
  /// </summary>
  private void BrainlessFallExit( )
  {
    m_bFellThroughTrapdoor = false;
  }

  #endregion

  #region BrainlessGamespeak

  /// <summary>
  /// Syncs responses to AllOYa, or to a disturbance with no word. When other active slaves are
  /// already responding, this slave's timer is set to the longest wait among them plus
  /// m_fGamespeakResponseDelay. For example, waits of 0.3 and 0.6 seconds give 0.6 + 0.4 = 1.0
  /// seconds. Without others the timer is just stopped.
  /// </summary>
  private void BrainlessGamespeakEnter( )
  {
    m_cGamespeakResponseTimer.Stop();

    m_eState = States.Gamespeak;

    bool bOtherMudIsInResponseState = false;
    float fLongestWaitToFinish = 0.0f;
    // sync up mudokon reactions to all o ya
    if ( m_sDisturbedEventInfo.eWordSpoken == Ear2.Word.AbeAllOYa || m_sDisturbedEventInfo.eWordSpoken == Ear2.Word.None )
    {
      for ( int i = 0; i < m_lstMudokonSlaves.Count; i++ )
      {
        if ( m_lstMudokonSlaves[i] != this )
        {
          if ( m_lstMudokonSlaves[i].IsActiveInGameplay() && m_lstMudokonSlaves[i].State == States.Gamespeak )
          {
            if ( !bOtherMudIsInResponseState )
              bOtherMudIsInResponseState = true;

            if ( m_lstMudokonSlaves[i].m_cGamespeakResponseTimer.CountdownDuration > fLongestWaitToFinish )
            {
              fLongestWaitToFinish = m_lstMudokonSlaves[i].m_cGamespeakResponseTimer.CountdownDuration;
            }
          }
        }
      }
    }

    if ( bOtherMudIsInResponseState )
    {
      // sync to waiting until other mud has finished
      m_cGamespeakResponseTimer.Start( fLongestWaitToFinish + m_fGamespeakResponseDelay );
    }

    m_bTimerRunning = true;
  }

  /// <summary>
  /// A Follow Me heard during any other response is handled at once. Otherwise, once the sync timer
  /// reports Expired or Reset, the response trigger fires once. After that, the queues drain when
  /// the animator is settled back in plain idle.
  /// </summary>
  private void BrainlessGamespeakExecute( )
  {
    // don't break out of branching animation to do the follow response - this interferes with the lookAt
    if ( m_sDisturbedEventInfo.eWordSpoken != Ear2.Word.AbeFollowMe && GamespeakWasHeard( EventEar.Event.AbeFollowMe ) )
    {
      DoFollowMeOutcome();
      GamespeakOutcomeProcessed( EventEar.Event.AbeFollowMe, false );
    }
    // do the response after waiting
    else if ( m_bTimerRunning )
    {
      if ( m_cGamespeakResponseTimer.State == Timer.TimerState.Expired || m_cGamespeakResponseTimer.State == Timer.TimerState.Reset )
      {
        m_cGamespeakResponseTimer.Stop();
        m_bTimerRunning = false;
        switch ( m_eGamespeakResponse )
        {
          case GamespeakResponse.Hello:
            SetAnimatorFlag( AnimatorFlag.tHello );
            break;
          case GamespeakResponse.OK:
            SetAnimatorFlag( AnimatorFlag.tOK );
            break;
          case GamespeakResponse.No:
            SetAnimatorFlag( AnimatorFlag.tNo );
            break;
          case GamespeakResponse.Laugh:
            SetAnimatorFlag( AnimatorFlag.tLaugh );
            break;
          case GamespeakResponse.Angry:
            SetAnimatorFlag( AnimatorFlag.tAngry );
            break;
        }
      }
    }
    else if ( m_cCurrentStateInfo.nameHash == m_nIdleState && !m_cAnimator.IsInTransition( 0 ) )
    {
      if ( StatesAreQueued )
      {
        NextState();
      }
      else if ( m_queueExitState.Count > 0 )
      {
        ProcessExitState( m_queueExitState.Dequeue() );
      }
    }
  }

  /// <summary>
  /// Announces through EventEar that this slave has spoken.
  /// </summary>
  private void BrainlessGamespeakExit()
  {
    m_cGamespeakResponseTimer.Stop();

    EventEar.GetInstance().PostEvent(EventEar.Event.Speaking, transform);
  }

  #endregion

  #region BrainlessLand

  private void BrainlessLandEnter( )
  {
    m_eState = States.Land;
    SetAnimatorFlag( AnimatorFlag.tLand );
  }

  /// <summary>
  /// Waits for plain idle. A working slave goes back to work; other slaves take queued states first
  /// and then exit actions, such as the GoToFollow queued on entering the fall.
  /// </summary>
  private void BrainlessLandExecute( )
  {
    if ( m_cCurrentStateInfo.nameHash == m_nIdleState && !m_cAnimator.IsInTransition( 0 ) )
    {
      if ( m_eBrain == MudokonSlaveBrain.Work )
      {
        GoToWork( false, false );
      }
      else if ( StatesAreQueued )
      {
        NextState();
      }
      else if ( m_queueExitState.Count > 0 )
      {
        ProcessExitState( m_queueExitState.Dequeue() );
      }
    }
  }

  /// <summary>
  /// Landing ends any pending drop, so the next death drop is respected again.
  /// </summary>
  private void BrainlessLandExit( )
  {
    m_bMustDrop = false;
  }

  #endregion

  #region BrainlessLeap

  /// <summary>
  /// Gravity is off during the leap and restored on exit; the queues drain once the animator
  /// reaches the Movement state.
  /// </summary>
  private void BrainlessLeapEnter( )
  {
    m_eState = States.Leap;
    SetAnimatorFlag( AnimatorFlag.tLeap );
    GravityEnabled = false;
  }

  private void BrainlessLeapExecute( )
  {
    if ( m_cCurrentStateInfo.nameHash == m_nMovementState && !m_cAnimator.IsInTransition( 0 ) )
    {
      if ( StatesAreQueued )
      {
        NextState();
      }
      else if ( m_queueExitState.Count > 0 )
      {
        ProcessExitState( m_queueExitState.Dequeue() );
      }
    }
  }

  private void BrainlessLeapExit( )
  {
    GravityEnabled = true;
  }

  #endregion

  #region BrainlessSneakTurn

  /// <summary>
  /// Targets the opposite spline rotation and frees rotation from the spline while the turn plays.
  /// </summary>
  private void BrainlessSneakTurnEnter()
  {
    m_eState = States.Turn;
    SetAnimatorFlag( AnimatorFlag.tSneakTurn );
    SmartSplineController.RotatingOffSpline = true;

    m_quatMatchTargetRotation = SmartSplineController.RotationOpposite;
  }

  /// <summary>
  /// Until the animator reaches sneak idle, MatchTarget blends the root rotation (position weight
  /// zero, rotation weight one) toward the target over the first 70% of the turn clip, so the turn
  /// ends aligned to the spline.
  /// </summary>
  private void BrainlessSneakTurnExecute()
  {
    if ( m_cAnimator.IsInTransition( 0 ) )
    {
      return;
    }

    if ( m_cCurrentStateInfo.nameHash == m_nSneakIdleState )
    {
      if ( StatesAreQueued )
      {
        NextState();
      }
      else if ( m_queueExitState.Count > 0 )
      {
        ProcessExitState( m_queueExitState.Dequeue() );
      }
    }
    else
    {
      // with MatchTarget the point of the turn (0-1) at which the rotation is corrected can be selected
      m_cAnimator.MatchTarget( transform.position,
                                       m_quatMatchTargetRotation,
                                       AvatarTarget.Root,
                                       new MatchTargetWeightMask( Vector3.zero, 1.0f ),
                                       0.0f,
                                       0.7f );
    }
  }

  private void BrainlessSneakTurnExit()
  {
    SmartSplineController.RotatingOffSpline = false;
  }

  #endregion

  #region BrainlessTurn

  /// <summary>
  /// Same setup as the sneak turn, with the plain turn trigger.
  /// </summary>
  private void BrainlessTurnEnter( )
  {
    m_eState = States.Turn;
    SetAnimatorFlag( AnimatorFlag.tTurn );
    SmartSplineController.RotatingOffSpline = true;

    m_quatMatchTargetRotation = SmartSplineController.RotationOpposite;
  }

  /// <summary>
  /// Plain-idle version of the sneak turn: MatchTarget over 0 to 0.7 of the clip until idle, then
  /// the queues drain.
  /// </summary>
  private void BrainlessTurnExecute( )
  {
    if ( m_cAnimator.IsInTransition( 0 ) )
    {
      return;
    }

    if ( m_cCurrentStateInfo.nameHash == m_nIdleState )
    {
      if ( StatesAreQueued )
      {
        NextState();
      }
      else if ( m_queueExitState.Count > 0 )
      {
        ProcessExitState( m_queueExitState.Dequeue() );
      }
    }
    else
    {
      // with MatchTarget the point of the turn (0-1) at which the rotation is corrected can be selected
      m_cAnimator.MatchTarget( transform.position,
                                       m_quatMatchTargetRotation,
                                       AvatarTarget.Root,
                                       new MatchTargetWeightMask( Vector3.zero, 1.0f ),
                                       0.0f,
                                       0.7f );
    }
  }

  /// <summary>
  /// Stops any rotation match still in progress before the spline rotation lock comes back.
  /// </summary>
  private void BrainlessTurnExit( )
  {
    Animator.InterruptMatchTarget();
    SmartSplineController.RotatingOffSpline = false;
  }

  #endregion

  #region BrainlessUncrouch

  /// <summary>
  /// Random.Range with integers excludes the upper bound, so this picks 0 or 1 with equal chance:
  /// normal or fast get-up.
  /// </summary>
  private void BrainlessUncrouchEnter( )
  {
    m_eState = States.Uncrouch;

    int nUncrouch = UnityEngine.Random.Range( 0, 2 );
    switch ( nUncrouch )
    {
      case 0:
        SetAnimatorFlag( AnimatorFlag.tUncrouch );
        break;
      case 1:
        SetAnimatorFlag( AnimatorFlag.tUncrouchFast );
        break;
    }

    m_cUpperBodyControl.CancelRandomisations();
  }

  /// <summary>
  /// Drains the queues once standing in plain idle.
  /// </summary>
  private void BrainlessUncrouchExecute( )
  {
    if ( m_cCurrentStateInfo.nameHash == m_nIdleState && !m_cAnimator.IsInTransition( 0 ) )
    {
      if ( StatesAreQueued )
      {
        NextState();
      }
      else if ( m_queueExitState.Count > 0 )
      {
        ProcessExitState( m_queueExitState.Dequeue() );
      }
    }
  }

  private void BrainlessUncrouchExit( )
  {
    m_cUpperBodyControl.EnableRandomisations();
  }

  #endregion

  #region BrainlessUncrouchTurn

  /// <summary>
  /// Gets up and turns at once, with rotation freed from the spline and upper-body randomisation
  /// off until the exit callback.
  /// </summary>
  private void BrainlessUncrouchTurnEnter( )
  {
    m_eState = States.Uncrouch;
    SetAnimatorFlag( AnimatorFlag.tUncrouchTurn );
    SmartSplineController.RotatingOffSpline = true;
    m_cUpperBodyControl.CancelRandomisations();
  }

  private void BrainlessUncrouchTurnExecute( )
  {
    if ( m_cCurrentStateInfo.nameHash == m_nIdleState && !m_cAnimator.IsInTransition( 0 ) )
    {
      if ( StatesAreQueued )
      {
        NextState();
      }
      else if ( m_queueExitState.Count > 0 )
      {
        ProcessExitState( m_queueExitState.Dequeue() );
      }
    }
  }

  private void BrainlessUncrouchTurnExit( )
  {
    SmartSplineController.RotatingOffSpline = false;
    m_cUpperBodyControl.EnableRandomisations();
  }

  #endregion

  #region DeathBack

  /// <summary>
  /// Plays the death animation for a shot from behind and sets the Death brain.
  /// </summary>
  private void DeathBackEnter( )
  {
    m_eBrain = MudokonSlaveBrain.Death;
    m_eState = States.DeathShotBack;
    SetAnimatorFlag( AnimatorFlag.tDeathBack );
  }

  private void DeathBackExecute( )
  {
  }

  private void DeathBackExit( )
  {
  }

  #endregion

  #region DeathChoke

  /// <summary>
  /// Starts a random 0 to 1 second delay before the choke animation.
  /// </summary>
  private void DeathChokeEnter( )
  {
    m_eBrain = MudokonSlaveBrain.Death;
    m_eState = States.DeathGas;
    m_cChokeDelayTimer.Start( UnityEngine.Random.value );
  }

  /// <summary>
  /// Resets the timer as the trigger fires, so the choke trigger is set once.
  /// </summary>
  private void DeathChokeExecute( )
  {
    if ( m_cChokeDelayTimer.State == Timer.TimerState.Expired )
    {
      m_cChokeDelayTimer.Reset();
      SetAnimatorFlag( AnimatorFlag.tDeathChoke );
    }
  }

  private void DeathChokeExit( )
  {
  }

  #endregion

  #region DeathFront

  /// <summary>
  /// Plays the death animation for a shot from the front and sets the Death brain.
  /// </summary>
  private void DeathFrontEnter( )
  {
    m_eBrain = MudokonSlaveBrain.Death;
    m_eState = States.DeathShotFront;
    SetAnimatorFlag( AnimatorFlag.tDeathFront );
  }

  private void DeathFrontExecute( )
  {
  }

  private void DeathFrontExit( )
  {
  }

  #endregion

  #region DeathGib

  /// <summary>
  /// The body is replaced by gibs at once; the state has nothing to do afterwards.
  /// </summary>
  private void DeathGibEnter( )
  {
    m_eBrain = MudokonSlaveBrain.Death;
    m_eState = States.DeathGrinder;

    SpawnGibs();
  }

  private void DeathGibExecute( )
  {
  }

  private void DeathGibExit( )
  {
  }

  #endregion

  #region DeathZap

  /// <summary>
  /// Zap death with gravity off and rotation free. The electrify sound plays unless the zap came
  /// through the ragdoll. The camera exposure effect on layer 2 runs until the exit callback stops
  /// it.
  /// </summary>
  private void DeathZapEnter( )
  {
    m_eBrain = MudokonSlaveBrain.Death;
    m_eState = States.DeathZap;
    SetAnimatorFlag( AnimatorFlag.tDeathZap );
    SmartSplineController.RotatingOffSpline = true;
    GravityEnabled = false;

    if ( !m_bRagdollZapped )
    {
      AkSoundEngine.PostEvent( "Play_Body_Death_Electrify", this.gameObject );
      m_bRagdollZapped = false;
    }

    App.camera.TriggerExposureEffect( 2, "Exposure Layer 2.Electric_exposre", false );
  }

  /// <summary>
  /// Hands over to the gib state once the zap clip is 90% through.
  /// </summary>
  private void DeathZapExecute( )
  {
    if ( m_cCurrentStateInfo.nameHash == m_nDeathZapState && m_cCurrentStateInfo.normalizedTime > 0.9f )
    {
      SetState( JAWStateMachine.SMStates.MudokonSlaveDeathZapGib, false );
    }
  }

  private void DeathZapExit( )
  {
    App.camera.StopExposureEffect( 2, "Exposure Layer 2.Electric_exposre", 0.0f );
    GravityEnabled = true;
    SmartSplineController.RotatingOffSpline = false;
  }

  #endregion

  #region DeathZapGib

  /// <summary>
  /// Ends a zap death in gibs.
  /// </summary>
  private void DeathZapGibEnter( )
  {
    m_eBrain = MudokonSlaveBrain.Death;
    m_eState = States.DeathZap;
    SpawnGibs();
  }

  private void DeathZapGibExecute( )
  {
  }

  private void DeathZapGibExit( )
  {
  }

  #endregion

  #region ElevatorEvacuate

  /// <summary>
  /// Runs at full speed by crossfading straight to the Movement state by name.
  /// </summary>
  private void ElevatorEvacuateEnter( )
  {
    m_eBrain = MudokonSlaveBrain.ElevatorEvacuate;
    m_eState = States.ElevatorEvacuate;
    SetAnimatorMovementAndSpeed( 1.0f, 1.0f );
    fSneakModifierAnimator = 1.0f;
    Animator.CrossFade( "Movement", m_fFloorTolerance, 0, 0.0f );
  }

  /// <summary>
  /// Back to work once the slave's position is outside the elevator's m_slaveCheck bounds.
  /// </summary>
  private void ElevatorEvacuateExecute( )
  {
    if ( m_cAnimator.IsInTransition( 0 ) )
    {
      return;
    }

    if ( !m_cargoElevator.m_slaveCheck.Contains( transform.position ) )
    {
      GoToWork();
    }
  }

  private void ElevatorEvacuateExit( )
  {
  }

  #endregion

  #region FollowElevatorCentre

  /// <summary>
  /// Walks onto the claimed passenger marker.
  /// </summary>
  private void FollowElevatorCentreEnter( )
  {
    m_eBrain = MudokonSlaveBrain.Follow;
    m_eState = States.Movement;
    SetMovementPreset( MovementPreset.Walk );
    SetAnimatorFlag( AnimatorFlag.tMovement );
  }

  /// <summary>
  /// Returns to work if Abe has moved off onto another lift. Otherwise GoToElevator is rerun every
  /// frame, switching to the ride once the marker is in range.
  /// </summary>
  private void FollowElevatorCentreExecute( )
  {
    // different elevator or abe has moved off elevator, return to work
    if ( App.abe.MovedOffOnElevator() )
    {
      if ( m_cLiftHitTransform != App.abe.m_cLiftHitTransform )
      {
        GoToWork( false, false );
        return;
      }
    }

    GoToElevator();
  }

  private void FollowElevatorCentreExit( )
  {
  }

  #endregion

  #region FollowElevatorRide

  /// <summary>
  /// Snaps onto the marker in x and z, keeping the current height, and frees positioning from the
  /// spline while riding.
  /// </summary>
  private void FollowElevatorRideEnter( )
  {
    m_eBrain = MudokonSlaveBrain.Follow;
    m_eState = States.Lift;
    SetAnimatorFlag( AnimatorFlag.tIdle );
    SmartSplineController.PositioningOffSpline = true;
    // position on passenger marker
    transform.position = new Vector3( m_cPassengerMarkerInfo.m_cPassengerMarker.position.x, transform.position.y, m_cPassengerMarkerInfo.m_cPassengerMarker.position.z );
  }

  /// <summary>
  /// When Abe leaves the elevator the marker is released for other passengers and following
  /// resumes. Until then the slave keeps turning to face Abe and then re-enters the ride.
  /// </summary>
  private void FollowElevatorRideExecute( )
  {
    // if finished lift ride...
    if ( App.abe.LeftElevator() )
    {
      // unrelease passenger marker for other passengers
      m_cPassengerMarkerInfo.m_bOccupied = false;
      m_cPassengerMarkerInfo = null;
      // back to follow for the destination floor
      GoToFollow();
    }
    else
    {
      // if not facing Abe then turn first then start lift state
      if ( !IsFacing( App.getInstance().m_Abe.transform ) )
      {
        SetState( JAWStateMachine.SMStates.MudokonSlaveBrainlessTurn );
        EnqueueState( JAWStateMachine.SMStates.MudokonSlaveFollowElevatorRide );
      }
    }
  }

  private void FollowElevatorRideExit( )
  {
    SmartSplineController.PositioningOffSpline = false;
  }

  #endregion

  #region FollowIdle

  /// <summary>
  /// Idle while following, in the idle pose that matches Abe's gait.
  /// </summary>
  private void FollowIdleEnter( )
  {
    m_eBrain = MudokonSlaveBrain.Follow;
    m_eState = States.Idle;
    GoToIdle();
  }

  /// <summary>
  /// The idle pose follows Abe's sneaking after a random delay, toggling once per change. Each
  /// frame the checks then run in priority order: portal, elevator, gamespeak events (only on Abe's
  /// layer and facing the look-at target), and finally GoToFollow to decide whether to move again.
  /// </summary>
  private void FollowIdleExecute( )
  {
    // if Abe is running into/sneaking to the edge of the wall bounds and Mud hasn't reacted yet...
    if ( App.abe.IsSneaking && !m_bChangeToSneakIdle )
    {
      // if not undergoing a state transition and still in the idle state...
      if ( m_cCurrentStateInfo.nameHash == m_nIdleState && !m_cAnimator.IsInTransition( 0 ) )
      {
        // toggle the IdleReactionChange timer
        m_cChangeIdleTimer.Stop();
        m_cChangeIdleTimer.Start( UnityEngine.Random.Range( m_fChangeIdleMin, m_fChangeIdleMax ) );

        // confirm that a reaction toggle has been performed
        m_bChangeToSneakIdle = true;
      }
    }
    else
    {
      // if Abe is walking and Mud has reacted to the Abe sneaking state change...
      if ( !App.abe.IsSneaking && m_bChangeToSneakIdle )
      {
        // if not undergoing a state transition and still in the sneak idle state...
        if ( m_cCurrentStateInfo.nameHash == m_nSneakIdleState && !m_cAnimator.IsInTransition( 0 ) )
        {
          // toggle the IdleReactionChange timer
          m_cChangeIdleTimer.Stop();
          m_cChangeIdleTimer.Start( UnityEngine.Random.Range( m_fChangeIdleMin, m_fChangeIdleMax ) );

          // confirm that a reaction toggle has been performed
          m_bChangeToSneakIdle = false;
        }
      }
    }

    // when idle, manage fsneakmodifier, to shape the anim curves, making the blend change smoother
    if ( m_cCurrentStateInfo.nameHash == m_nSneakIdleState )
    {
      fSneakModifierAnimator = m_fSneakModifierSneak;
    }
    else if ( m_cCurrentStateInfo.nameHash == m_nIdleState )
    {
      fSneakModifierAnimator = m_fSneakModifierWalk;
    }

    // if Abe isn't already reacting but is sneaking, pause, delay, then trigger a sneak idle reaction
    if ( m_cChangeIdleTimer.State == Timer.TimerState.Expired )
    {
      m_cChangeIdleTimer.Stop();
      if ( m_bChangeToSneakIdle )
      {
        SetAnimatorFlag( AnimatorFlag.tSneakIdle );
      }
      else
      {
        SetAnimatorFlag( AnimatorFlag.tIdle );
      }
    }

    // if event matches the current portal, go to portal
    if ( DisturbedByPortal() )
    {
      GoToPortal();
    }
    // if waiting on elevator or moved off and on this Abe lift, go to elevator
    else if ( App.abe.WaitingOnElevator() || ( App.abe.MovedOffOnElevator() && m_cLiftHitTransform == App.abe.m_cLiftHitTransform ) )
    {
      GoToElevator();
    }
    // if nothing else, then turn/run to Abe, respond to Abe, or idle about
    else
    {
      // if on screen, react to Gamespeak
      if ( OnSameLayer( App.getInstance().m_Abe.transform ) && IsFacing( m_cLookAtTarget ) )
      {
        // Hello and AllOYa are the same outcome
        if ( GamespeakWasHeard( EventEar.Event.AbeHello ) || GamespeakWasHeard( EventEar.Event.AbeAllOYa ) )
        {
          DoGamespeakHello();
          return;
        }
        else if ( GamespeakWasHeard( EventEar.Event.AbeFollowMe ) )
        {
          DoFollowMeOutcome();
          GamespeakOutcomeProcessed( EventEar.Event.AbeFollowMe, false );
          return;
        }
        // Fart
        else if ( GamespeakWasHeard( EventEar.Event.AbeFart ) )
        {
          DoFartOutcome();
          GamespeakOutcomeProcessed( EventEar.Event.AbeFart, false );
          return;
        }
        // Wait
        else if ( GamespeakWasHeard( EventEar.Event.AbeWait ) )
        {
          // Wait stops following at once, then the same pause and voice sequence as Follow Me
          // runs, ending in FollowWait.
          m_bFollowing = false;
          m_FollowResponseType = FollowResponseType.Wait;
          if ( m_fFollowResponseDelay > 0.0f )
          {
            m_fFollowResponseTime = m_fFollowResponseDelay;
          }
          else
          {
            m_fFollowResponseVoiceTime = m_fWaitVoiceResponseDelay;
            GoToFollow();
          }
          GamespeakOutcomeProcessed( EventEar.Event.AbeWait, false );
          return;
        }
        // Abe hits wall
        else if ( AbeHitWall() )
        {
          DoLaugh();
          return;
        }
        // Slig Possession Ended
        else if ( SligPossessionEnded() )
        {
          DoLaugh();
          return;
        }
      }

      GoToFollow();
    }
  }

  /// <summary>
  /// Stops the pose timer so it can't fire after idling ends.
  /// </summary>
  private void FollowIdleExit( )
  {
    m_cChangeIdleTimer.Stop();
  }

  #endregion

  #region FollowMovement

  /// <summary>
  /// Moving after the follow target; the gait and speed are set each frame by the execute callback.
  /// </summary>
  private void FollowMovementEnter( )
  {
    m_eBrain = MudokonSlaveBrain.Follow;
    m_eState = States.Movement;
    SetAnimatorFlag( AnimatorFlag.tMovement );
  }

  /// <summary>
  /// Walking or running posts a SuspiciousNoise event. A wall ahead stops the slave. Otherwise the
  /// checks run portal, elevator, Wait, laugh triggers, then gait matching. A slave more than
  /// m_fFollowRunRange from a target that isn't sneaking runs even if the target walks.
  /// </summary>
  private void FollowMovementExecute( )
  {
    // generate suspicious noise - this stops snooping near the mud, maybe they should ignore this?
    if ( !m_bSneaking )
    {
      EventEar.GetInstance().PostEvent( EventEar.Event.SuspiciousNoise, transform );
    }

    // if hitting a wall which is within the range (movement can overshoot range until wall), idle/stop
    // this also prevents starting a run and then doing an unrequired emergency stop
    if ( CheckForWallAhead( 1.0f ) )
    {
      SetState( JAWStateMachine.SMStates.MudokonSlaveFollowIdle, false );
    }
    // if event matches the current portal, go to portal
    else if ( DisturbedByPortal() )
    {
      GoToPortal();
    }
    // if waiting on elevator or moved off and on this Abe lift, go to elevator
    else if ( App.abe.WaitingOnElevator() || ( App.abe.MovedOffOnElevator() && m_cLiftHitTransform == App.abe.m_cLiftHitTransform ) )
    {
      GoToElevator();
    }
    // respond to non movement Abe events
    else
    {
      // Wait
      if ( GamespeakWasHeard( EventEar.Event.AbeWait ) )
      {
        m_bFollowing = false;
        m_FollowResponseType = FollowResponseType.Wait;
        if ( m_fFollowResponseDelay > 0.0f )
        {
          m_fFollowResponseTime = m_fFollowResponseDelay;
        }
        else
        {
          m_fFollowResponseVoiceTime = m_fWaitVoiceResponseDelay;
          GoToFollow();
        }
        GamespeakOutcomeProcessed( EventEar.Event.AbeWait, false );
        return;
      }
      // Abe hits wall
      else if ( AbeHitWall() )
      {
        DoLaugh();
        return;
      }
      // Slig Possession Ended
      else if ( SligPossessionEnded() )
      {
        DoLaugh();
        return;
      }
      // if on screen, turn/run to Abe
      else if ( OnSameLayer( App.getInstance().m_Abe.transform ) && IsFacing( m_cLookAtTarget ) )
      {
        Character cFollowCharacterController = m_cFollowTarget.GetComponent<Character>();

        if ( cFollowCharacterController.IsRunning || ( DistanceFromFollowTarget() > m_fFollowRunRange && !cFollowCharacterController.IsSneaking ) )
        {
          m_bSneaking = false;
          m_bRunning = true;
          BlendToRun();
          BlendFromSneak();
        }
        else if ( cFollowCharacterController.IsSneaking )
        {
          m_bSneaking = true;
          m_bRunning = false;
          BlendFromRun();
          BlendToSneak();
        }
        else
        {
          // walking
          m_bSneaking = false;
          m_bRunning = false;
          BlendFromRun();
          BlendFromSneak();
        }

        // Speed eases toward the target's speed with t = deltaTime * 10 (about 0.17 at 60 fps). A
        // stationary target eases it toward 1 instead, so the slave still closes the gap.
        float fFollowTargetSpeed = cFollowCharacterController.Animator.GetFloat( "fSpeed" );

        // Start at a speed of 1... if the follower is stopped, the mud will still have to move X cm to catch up to the target.
        if ( fFollowTargetSpeed == 0.0f )
        {
          fSpeedAnimator = Mathf.SmoothStep( fSpeedAnimator, 1.0f, Time.deltaTime * 10.0f );
        }
        else
        {
          fSpeedAnimator = Mathf.SmoothStep( fSpeedAnimator, fFollowTargetSpeed, Time.deltaTime * 10.0f );
        }
      }

      // While a command pause is counting down the slave keeps moving. Otherwise GoToFollow is
      // rerun each frame, which switches to idle once in range.
      if ( m_fFollowResponseTime <= 0.0f )
      {
        GoToFollow();
      }
    }
  }

  private void FollowMovementExit()
  {
  }

  #endregion

  #region Follow wait state

  // go to visible mod idle
  private void FollowWaitEnter( )
  {
    m_eBrain = MudokonSlaveBrain.Follow;
    m_eState = States.Idle;

    // starts a wait period to worry about Abe on-screen
    m_cFollowWaitTimer.Stop();
    m_cFollowWaitTimer.Start( m_fFollowTimeout );

    Abe cAbeReference = App.getInstance().m_Abe;

    // removes this mudokon from the follower list if he's on it
    if ( cAbeReference.HasFollower( transform ) ) cAbeReference.RemoveFollower( transform );

    GoToIdle();
  }

  // comes back to clean floor state if the timer runs out and Abe isn't on nor near the screen
  // if this mud hears hello while in wait state, go back to work
  private bool OtherMudokonHeardHelloGamespeak( )
  {
    // for each mudokon...
    for ( int i = 0; i < m_lstMudokonSlaves.Count; i++ )
    {
      if ( m_lstMudokonSlaves[i].GamespeakWasHeard( EventEar.Event.AbeHello ) )
      {
        if ( m_lstMudokonSlaves[i] == this )
        {
          return false;
        }

        return true;
      }
    }

    return false;
  }

  /// <summary>
  /// Greets, or greets angrily from the fifth consecutive greeting, then returns to the follow
  /// logic. The event handled is Hello when it was heard and AllOYa otherwise.
  /// </summary>
  private void DoGamespeakHello( )
  {
    // if too many hellos...
    if ( m_nConsecutiveHellos > 3 )
    {
      m_eGamespeakResponse = GamespeakResponse.Angry;
      m_eGamespeakSFX = GamespeakSFX.GreetAnnoyed;
      GoToGamespeak();
      m_queueExitState.Enqueue( ExitState.GoToFollow );
    }
    else
    {
      m_eGamespeakResponse = GamespeakResponse.Hello;
      m_eGamespeakSFX = GamespeakSFX.Greet;
      GoToGamespeak();
      m_queueExitState.Enqueue( ExitState.GoToFollow );
    }

    if ( GamespeakWasHeard( EventEar.Event.AbeHello ) )
    {
      GamespeakOutcomeProcessed( EventEar.Event.AbeHello, true );
    }
    else
    {
      GamespeakOutcomeProcessed( EventEar.Event.AbeAllOYa, true );
    }
  }

  /// <summary>
  /// Gives up and returns to work when the wait expires or another slave took the Hello. Otherwise
  /// the slave handles a portal, turns to face Abe, or answers gamespeak. A Wait heard while
  /// already waiting draws an angry response.
  /// </summary>
  private void FollowWaitExecute( )
  {
    // if the counter has expired and Abe is still off-screen, or if another mud just shouted Abe Hello
    if ( m_cFollowWaitTimer.State == Timer.TimerState.Expired || OtherMudokonHeardHelloGamespeak() )
    {
      GoToWork();
    }
    // if event matches the current portal, go to portal
    else if ( DisturbedByPortal() )
    {
      GoToPortal();
    }
    // turn to face Abe if not facing
    else if ( !IsFacing( App.getInstance().m_Abe.transform ) )
    {
      // turn around first, then continue waiting
      SetState( JAWStateMachine.SMStates.MudokonSlaveBrainlessTurn );
      EnqueueState( JAWStateMachine.SMStates.MudokonSlaveFollowWait );
    }
    // respond to gamespeak events
    else
    {
      // Hello and AllOYa are the same outcome
      if ( GamespeakWasHeard( EventEar.Event.AbeHello ) || GamespeakWasHeard( EventEar.Event.AbeAllOYa ) )
      {
        DoGamespeakHello();
      }
      else if ( GamespeakWasHeard( EventEar.Event.AbeFollowMe ) )
      {
        DoFollowMeOutcome();
        GamespeakOutcomeProcessed( EventEar.Event.AbeFollowMe, false );
      }
      // Fart
      else if ( GamespeakWasHeard( EventEar.Event.AbeFart ) )
      {
        DoFartOutcome();
        GamespeakOutcomeProcessed( EventEar.Event.AbeFart, false );
      }
      // Wait
      else if ( GamespeakWasHeard( EventEar.Event.AbeWait ) )
      {
        m_eGamespeakResponse = GamespeakResponse.Angry;
        m_eGamespeakSFX = GamespeakSFX.Angry;
        GoToGamespeak();
        m_queueExitState.Enqueue( ExitState.GoToFollow );
        GamespeakOutcomeProcessed( EventEar.Event.AbeWait, false );
      }
      // Abe hits wall
      else if ( AbeHitWall() )
      {
        DoLaugh();
      }
      // Slig Possession Ended
      else if ( SligPossessionEnded() )
      {
        DoLaugh();
      }
    }
  }

  private void FollowWaitExit( )
  {
  }

  #endregion

  // Portal states
  #region PortalRun

  private void PortalRunEnter( )
  {
    // Brain Portal, running toward the open portal.
    m_eBrain = MudokonSlaveBrain.Portal;
    m_eState = States.Movement;
    SetAnimatorFlag( AnimatorFlag.tMovement );
  }

  /// <summary>
  /// Keeps running while the portal is open, on the same spline and in front. Within leap distance
  /// GoToPortal starts the leap; if any of those conditions fails, GoToPortal re-plans.
  /// </summary>
  private void PortalRunExecute( )
  {
    if ( m_cAnimator.IsInTransition( 0 ) )
    {
      return;
    }

    // continue to run but modify speed as required...
    if ( m_cTargetPortal.IsOpen && SmartSplineController.BezierSplineGO == m_cTargetPortal.m_cBezierSplineGOController.BezierSplineGO && IsFacing( m_cTargetPortal.transform ) )
    {
      if ( Mathf.Abs( SmartSplineController.m_position.DistanceFromStart - m_cTargetPortal.m_cBezierSplineGOController.m_position.DistanceFromStart ) <= m_fPortalLeapDistance )
      {
        GoToPortal();
      }
      BlendToRun();
    }
    else
    {
      GoToPortal();
    }
  }

  private void PortalRunExit( )
  {
  }

  #endregion

  #region PortalWait

  /// <summary>
  /// Brain Portal, standing idle in front of a closed portal.
  /// </summary>
  private void PortalWaitEnter( )
  {
    m_eBrain = MudokonSlaveBrain.Portal;
    m_eState = States.Idle;
    SetAnimatorFlag( AnimatorFlag.tIdle );
  }

  /// <summary>
  /// Re-plans the approach as soon as the portal opens.
  /// </summary>
  private void PortalWaitExecute( )
  {
    // if open
    if ( m_cTargetPortal.IsOpen )
    {
      GoToPortal();
    }
  }

  private void PortalWaitExit( )
  {
  }

  #endregion

  // Work states

  /// <summary>
  /// Starts the work random SFX timer.
  /// </summary>
  private void StartWorkRandomSFXTimer( )
  {
    m_cWorkRandomSFXTimer.Stop();
    m_cWorkRandomSFXTimer.Start( UnityEngine.Random.Range( m_fWorkRandomSFXMinWait, m_fWorkRandomSFXMaxWait ) );
  }

  #region CleanFloor

  /// <summary>
  /// Brain Work, cleaning the floor, with the first work vocal scheduled.
  /// </summary>
  private void CleanFloorEnter( )
  {
    m_eBrain = MudokonSlaveBrain.Work;
    m_eState = States.CleanFloor;
    SetAnimatorFlag( AnimatorFlag.tCleanFloor );

    // start a random Work SFX timer
    StartWorkRandomSFXTimer();
  }

  /// <summary>
  /// Runs only when the animator is settled. A greeting makes the slave stand, answer and start
  /// following. A fart draws one nervous laugh. A Slig warning makes it cower. A portal makes it
  /// stand and queue the portal approach. Otherwise the work vocal plays whenever its timer
  /// expires.
  /// </summary>
  private void CleanFloorExecute( )
  {
    if ( m_cAnimator.IsInTransition( 0 ) )
    {
      return;
    }

    // if got a Hello response, stand up and respond
    if ( GamespeakWasHeard( EventEar.Event.AbeHello ) || GamespeakWasHeard( EventEar.Event.AbeAllOYa ) )
    {
      if ( IsFacing( App.abe.transform ) )
      {
        SetState( JAWStateMachine.SMStates.MudokonSlaveBrainlessUncrouch, false );
      }
      else
      {
        SetState( JAWStateMachine.SMStates.MudokonSlaveBrainlessUncrouchTurn, false );
      }

      m_eGamespeakResponse = GamespeakResponse.Hello;
      m_eGamespeakSFX = GamespeakSFX.Greet;

      // Answer first, then follow; the uncrouch state drains these in this order.
      m_queueExitState.Enqueue( ExitState.GoToGamespeak );
      m_queueExitState.Enqueue( ExitState.GoToFollow );
      if ( GamespeakWasHeard( EventEar.Event.AbeHello ) )
      {
        GamespeakOutcomeProcessed( EventEar.Event.AbeHello, true );
      }
      else
      {
        GamespeakOutcomeProcessed( EventEar.Event.AbeAllOYa, true );
      }
      return;
    }

    // if got a Fart response, laugh nervously and keep working
    if ( GamespeakWasHeard( EventEar.Event.AbeFart ) )
    {
      if ( !m_bReactedToFart )
      {
        m_bReactedToFart = true;
        AkSoundEngine.PostEvent( "Play_vox_mudslave_nervous_laugh", this.gameObject );
      }

      GamespeakOutcomeProcessed( EventEar.Event.AbeFart, false );
    }
    else if ( GamespeakWasHeard( EventEar.Event.SligLookOut ) )
    {
      SetState( JAWStateMachine.SMStates.MudokonSlaveBrainlessCower, false );
      GamespeakOutcomeProcessed( EventEar.Event.SligLookOut, false );
      return;
    }
    else
    {
      // reset fart repsonse flag
      m_bReactedToFart = false;
    }

    // if event matches the current portal, go to portal
    if ( DisturbedByPortal() )
    {
      if ( IsFacing( m_sDisturbedEventInfo.cTarget ) )
      {
        SetState( JAWStateMachine.SMStates.MudokonSlaveBrainlessUncrouch, false );
      }
      else
      {
        SetState( JAWStateMachine.SMStates.MudokonSlaveBrainlessUncrouchTurn, false );
      }

      m_queueExitState.Enqueue( ExitState.GoToPortal );
    }
    // random noises handled on start, also should happen when looking for mudokons
    else if ( m_cWorkRandomSFXTimer.State == Timer.TimerState.Expired )
    {
      AkSoundEngine.PostEvent( "Play_vox_mudslave_workidle", this.gameObject );
      StartWorkRandomSFXTimer();
    }
  }

  private void CleanFloorExit( )
  {
  }

  #endregion

  #region CleanWall

  /// <summary>
  /// Brain Work at the wall; no trigger is set because the animator is already in the wall clip,
  /// and rotation stays off the spline.
  /// </summary>
  private void CleanWallEnter( )
  {
    m_eBrain = MudokonSlaveBrain.Work;
    m_eState = States.CleanWall;
    SetAnimatorFlag( AnimatorFlag.None );
    SmartSplineController.RotatingOffSpline = true;
  }

  /// <summary>
  /// Floor-cleaning logic for the wall: a greeting or a portal turns the slave from the wall first,
  /// and the queued actions run once that turn finishes.
  /// </summary>
  private void CleanWallExecute( )
  {
    if ( m_cAnimator.IsInTransition( 0 ) )
    {
      return;
    }

    // if got a Hello response, stop wiping then respond
    if ( GamespeakWasHeard( EventEar.Event.AbeHello ) || GamespeakWasHeard( EventEar.Event.AbeAllOYa ) )
    {
      SetState( JAWStateMachine.SMStates.MudokonSlaveCleanWallFrom, false );
      m_eGamespeakResponse = GamespeakResponse.Hello;
      m_eGamespeakSFX = GamespeakSFX.Greet;

      m_queueExitState.Enqueue( ExitState.GoToGamespeak );
      m_queueExitState.Enqueue( ExitState.GoToFollow );
      if ( GamespeakWasHeard( EventEar.Event.AbeHello ) )
      {
        GamespeakOutcomeProcessed( EventEar.Event.AbeHello, true );
      }
      else
      {
        GamespeakOutcomeProcessed( EventEar.Event.AbeAllOYa, true );
      }
      return;
    }

    // if got a Fart response, laugh nervously and keep working
    if ( GamespeakWasHeard( EventEar.Event.AbeFart ) )
    {
      if ( !m_bReactedToFart )
      {
        m_bReactedToFart = true;
        AkSoundEngine.PostEvent( "Play_vox_mudslave_nervous_laugh", this.gameObject );
      }

      GamespeakOutcomeProcessed( EventEar.Event.AbeFart, false );
    }
    else if ( GamespeakWasHeard( EventEar.Event.SligLookOut ) )
    {
      SetState( JAWStateMachine.SMStates.MudokonSlaveBrainlessCower, false );
      GamespeakOutcomeProcessed( EventEar.Event.SligLookOut, false );
      return;
    }
    else
    {
      // reset fart repsonse flag
      m_bReactedToFart = false;
    }

    // if event matches the current portal, go to portal
    if ( DisturbedByPortal() )
    {
      SetState( JAWStateMachine.SMStates.MudokonSlaveCleanWallFrom, false );

      m_queueExitState.Enqueue( ExitState.GoToPortal );
    }
  }

  private void CleanWallExit( )
  {
    SmartSplineController.RotatingOffSpline = false;
  }

  #endregion

  #region CleanWallFrom

  /// <summary>
  /// Turns away from the wall toward the side Abe is on, found by comparing screen x positions. The
  /// matching spline rotation, forward or opposite depending on the side and the current facing, is
  /// the target rotation.
  /// </summary>
  private void CleanWallFromEnter( )
  {
    m_cUpperBodyControl.CancelRandomisations();
    m_eBrain = MudokonSlaveBrain.Work;
    m_eState = States.CleanWall;

    Vector3 vecAbePosViewport = App.getInstance().m_AbeCam.cCamera.WorldToViewportPoint( App.abe.transform.position );
    Vector3 vecMyPosViewport = App.getInstance().m_AbeCam.cCamera.WorldToViewportPoint( transform.position );

    if ( vecAbePosViewport.x > vecMyPosViewport.x )
    {
      SetAnimatorFlag( AnimatorFlag.tFromCleanWallRight );
      if ( FacingRight )
      {
        m_quatMatchTargetRotation = SmartSplineController.Rotation;
      }
      else
      {
        m_quatMatchTargetRotation = SmartSplineController.RotationOpposite;
      }
    }
    else
    {
      SetAnimatorFlag( AnimatorFlag.tFromCleanWallLeft );
      if ( FacingRight )
      {
        m_quatMatchTargetRotation = SmartSplineController.RotationOpposite;
      }
      else
      {
        m_quatMatchTargetRotation = SmartSplineController.Rotation;
      }
    }



    SmartSplineController.RotatingOffSpline = true;
  }

  /// <summary>
  /// Until idle, rotation is matched over 10% to 90% of the clip. Once idle, queued states run
  /// first, then the next exit action: GoToFollow and GoToElevator have no case here, so one at the
  /// head of the queue is removed with no action.
  /// </summary>
  private void CleanWallFromExecute( )
  {
    if ( m_cAnimator.IsInTransition( 0 ) )
    {
      return;
    }

    if ( m_cCurrentStateInfo.nameHash == m_nIdleState )
    {
      if ( StatesAreQueued )
      {
        NextState();
      }
      else if ( m_queueExitState.Count > 0 )
      {
        switch ( m_queueExitState.Dequeue() )
        {
          case ExitState.GoToGamespeak:
            GoToGamespeak();
            break;
          case ExitState.GoToPortal:
            GoToPortal();
            break;
          case ExitState.GoToAbeCorpse:
            GoToAbeCorpse();
            break;
        }
      }
    }
    else
    {
      // with MatchTarget the point of the turn (0-1) at which the rotation is corrected can be selected
      m_cAnimator.MatchTarget( transform.position,
                                       m_quatMatchTargetRotation,
                                       AvatarTarget.Root,
                                       new MatchTargetWeightMask( Vector3.zero, 1.0f ),
                                       0.1f,
                                       0.9f );
    }
  }

  private void CleanWallFromExit( )
  {
    SmartSplineController.RotatingOffSpline = false;
    m_cUpperBodyControl.EnableRandomisations();
  }

  #endregion

  #region CleanWallTo

  /// <summary>
  /// Plays the approach to the wall for the current facing.
  /// </summary>
  private void CleanWallToEnter( )
  {
    m_eBrain = MudokonSlaveBrain.Work;
    m_eState = States.CleanWall;

    if ( FacingRight )
    {
      SetAnimatorFlag( AnimatorFlag.tCleanWallRight );
    }
    else
    {
      SetAnimatorFlag( AnimatorFlag.tCleanWallLeft );
    }

    SmartSplineController.RotatingOffSpline = true;
  }

  /// <summary>
  /// Enters the wall-cleaning state only when the animator is settled in the Clean Wall clip.
  /// </summary>
  private void CleanWallToExecute( )
  {
    // must have finished all transitioning - go to CleanWall state
    if ( m_cCurrentStateInfo.nameHash == m_nCleanWallState && !m_cAnimator.IsInTransition( 0 ) )
    {
      SetState( JAWStateMachine.SMStates.MudokonSlaveCleanWall, false );
    }
  }

  private void CleanWallToExit( )
  {
    SmartSplineController.RotatingOffSpline = false;
  }

  #endregion

  #region WorkGetUpForKillBySlog

  /// <summary>
  /// Stands up after a slog attack and stays standing: its execute callback does nothing, so the
  /// slave only leaves this state when something else changes it.
  /// </summary>
  private void WorkGetUpForKillBySlogEnter( )
  {
    m_eBrain = MudokonSlaveBrain.Work;
    m_eState = States.Idle;
    SetAnimatorFlag( AnimatorFlag.tUncrouch );
  }

  private void WorkGetUpForKillBySlogExecute( )
  {
  }

  private void WorkGetUpForKillBySlogExit( )
  {
  }

  #endregion

  #endregion
}
