using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// JAWStateMachine
/// </summary>
public class JAWStateMachine : ScriptedObject
{
  /// <summary>
  /// This is a definition for all State Machines within the game, when extending a State Machine, you can override this enum through the new keyword "new" but this wipes out all of the defined states specified in
  /// this state machine
  /// </summary>
  public enum SMStates
  {
    /// <summary>
    /// Saved games store these values through IOStream.IOEnum, so inserting or reordering members
    /// could change what older saves load back as; the newer states are appended at the end of the
    /// list.
    /// </summary>
    None = 0,
    AbeIdle,
    AbeTeeter,
    AbeMovement,
    AbeTurn,
    AbeSneakTurn,
    AbeTurnToAction,
    AbeFall,
    AbeLand,
    AbeLandRun,
    AbeLandStart,
    AbeLandDamage,
    AbeToCrouched,
    AbeFromCrouched,
    AbeCrouched,
    AbeCrouchedTurn,
    AbeHitWall,
    AbePushWall,
    AbeRoll,
    AbeRollBoost,
    AbeRollStop,
    AbeRollRun,
    AbeRunRoll,
    AbeRollLeap,
    AbeSkidStart,
    AbeSkidStop,
    AbeSkidStopLeap,
    AbeSkidTurn,
    AbeToClimbDown,
    AbeClimbDown,
    AbeFallHang,
    AbeHang,
    AbeHoist,
    AbeHop,
    AbeHopFall,
    AbeHopHang,
    AbeHopHangLower,
    AbeJump,
    AbeJumpHang,
    AbeLeap,
    AbeLeapFall,
    AbeLeapHang,
    AbeLeapHangLower,
    AbeLeapHangUpper,
    AbeFromDoor,
    AbeFromDoorLeft,
    AbeFromDoorRight,
    AbeToDoor,
    AbeToDoorLeft,
    AbeToDoorRight,
    AbeFromSidewaysDoor,
    AbeToElevator,
    AbeToElectricElevatorLeft,
    AbeToElectricElevatorRight,
    AbeElectricElevator,
    AbeFromElectricElevatorLeft,
    AbeFromElectricElevatorRight,
    AbeToPulleyElevatorLeft,
    AbeToPulleyElevatorRight,
    AbePulleyElevator,
    AbeFromPulleyElevatorLeft,
    AbeFromPulleyElevatorRight,
    AbeToCargoElevatorLeft,
    AbeToCargoElevatorRight,
    AbeCargoElevatorExit,
    AbeCargoElevatorReturn,
    AbeFromCargoElevatorLeft,
    AbeFromCargoElevatorRight,
    AbeChant,
    AbeChantStop,
    AbeChantIdle,
    AbeDepossession,
    AbeGamespeak,
    AbeGamespeakAllOYa,
    AbeGamespeakAngry,
    AbeGamespeakFart,
    AbeGamespeakFollowMe,
    AbeGamespeakHello,
    AbeGamespeakLaugh,
    AbeGamespeakWait,
    AbeGamespeakWhistle1,
    AbeGamespeakWhistle2,
    AbeGamespeakCrouch,
    AbeGamespeakAllOYaCrouch,
    AbeGamespeakAngryCrouch,
    AbeGamespeakFartCrouch,
    AbeGamespeakFollowMeCrouch,
    AbeGamespeakHelloCrouch,
    AbeGamespeakLaughCrouch,
    AbeGamespeakWaitCrouch,
    AbeGamespeakWhistle1Crouch,
    AbeGamespeakWhistle2Crouch,
    AbePossession,
    AbePossessionChimeBell,
    AbePostPossession,
    AbePostPossessionChimeBell,
    AbeLeverLeft,
    AbeLeverRight,
    AbeRingPull,
    AbeZap,
    AbeCrouchNoAmmo,
    AbeCrouchAimStop,
    AbeCrouchAim,
    AbeCrouchAimIdle,
    AbeCrouchThrow,
    AbeCrouchHop,
    AbeCrouchHopReverse,
    AbeCrouchHopStop,
    AbeMineInteraction,
    AbePickUp,
    AbeStoodNoAmmo,
    AbeStoodAim,
    AbeStoodAimIdle,
    AbeStoodThrow,
    AbeDeathBees,
    AbeDeathExplosion,
    AbeDeathFallFloor,
    AbeDeathGrinder,
    AbeDeathScrabFront,
    AbeDeathScrabBack,
    AbeDeathShotFront,
    AbeDeathShotBack,
    AbeDeathZap,
    AbeDeathZapGib,
    AbeDeathGas,
    AbeDeathIdle,
    AbeToStoryStone,
    AbeToStoryStoneLeft,
    AbeToStoryStoneRight,
    AbeStoryStoneIdle,
    AbeFromStoryStoneLeft,
    AbeFromStoryStoneRight,
    AbeFallEnterWell,
    AbeEnterWell,
    AbeExitWell,
    AbeWellBallistic,
    AbeWellBallisticToPlatform,
    AbeFromPortal,
    AbeStartShrykullChant,
    AbeShrykull,
    AbeFinishShrykullChant,
    AbeParamiteCorneredHitFront,
    AbeParamiteCorneredHitBack,
    AbeSlingShotHit,
    AbeSlingShotDeath,
    AbeHatchLeft,
    AbeHatchRight,
    AbeExplosionFallForward,
    AbeExplosionFallBackward,
    AbeButtonTo,
    AbeButtonFrom,
    AbeRespawnStart,
    ShrykullToAttack,
    ShrykullAttack,
    ShrykullFromAttack,
    MudokonSlaveCleanFloor,
    MudokonSlaveCleanWall,
    MudokonSlaveCleanWallTo,
    MudokonSlaveCleanWallFrom,
    MudokonSlaveFollowWait,
    MudokonSlaveFollowIdle,
    MudokonSlaveFollowMovement,
    MudokonSlaveFollowElevatorRide,
    MudokonSlaveFollowElevatorCentre,
    MudokonSlaveFollowElevatorEvacuate,
    MudokonSlavePortalRun,
    MudokonSlavePortalWait,
    MudokonSlaveBrainlessCrouch,
    MudokonSlaveBrainlessUncrouch,
    MudokonSlaveBrainlessTurn,
    MudokonSlaveBrainlessSneakTurn,
    MudokonSlaveBrainlessGamespeak,
    MudokonSlaveBrainlessLeap,
    MudokonSlaveBrainlessFall,
    MudokonSlaveBrainlessLand,
    MudokonSlaveBrainlessBeatenFront,
    MudokonSlaveBrainlessBeatenBack,
    MudokonSlaveBrainlessCower,
    MudokonSlaveBrainlessCrouchTurn,
    MudokonSlaveDeathGib,
    MudokonSlaveDeathFront,
    MudokonSlaveDeathBack,
    MudokonSlaveDeathZap,
    MudokonSlaveDeathZapGib,
    MudokonNativeIdle,
    MudokonNativeConfused,
    MudokonNativeNoFollow,
    MudokonNativeFartResponse,
    MudokonNativeSlingShotIdle,
    MudokonNativeSlingShotAim,
    MudokonNativeSlingShotShoot,
    MudokonNativeGamespeakFart,
    MudokonNativeGamespeakHello,
    MudokonNativeGamespeakOK,
    MudokonNativeGamespeakPassword,
    MudokonNativeGamespeakUh,
    MudokonNativeGamespeakWhistle1,
    MudokonNativeGamespeakWhistle2,
    MudokonNativeMeditate,
    MudokonNativeBees,
    MudokonNativeDoPassword,
    MudokonNativePerformOutcome,
    MudokonNativePullLeverLeft,
    MudokonNativePullLeverRight,
    MudokonNativeSimonSays,
    MudokonNativeStartPassword,
    MudokonNativeTransferSpiritRings,
    MudokonNativeWaitForResponse,
    SligPatrolIdle,
    SligPatrolWalk,
    SligPatrolReturning,
    SligPatrolDropDown,
    SligPatrolPostGamespeak,
    SligPanicRun,
    SligSleepIdle,
    SligSleepToSleep,
    SligSleepDisturbed,
    SligSleepReturning,
    SligSearchIdle,
    SligSearchLookAround,
    SligChaseRun,
    SligChaseRunToMarker,
    SligShootAim,
    SligShootFire,
    SligShootCease,
    SligShootZAimLeft,
    SligShootZAimRight,
    SligShootZFire,
    SligShootZFireStop,
    SligShootZCease,
    SligShootZIdle,
    SligShootZFirePartingShots,
    SligBrainlessTurn,
    SligBrainlessWakeUp,
    SligBrainlessSkidStop,
    SligBrainlessSkidTurn,
    SligBrainlessHitWall,
    SligBrainlessFall,
    SligBrainlessLand,
    SligBrainlessBeat,
    SligBrainlessGamespeakWhat,
    SligBrainlessGamespeakHi,
    SligBrainlessGamespeakLaugh,
    SligBrainlessGamespeakFreeze,
    SligBrainlessGamespeakGitIm,
    SligBrainlessGamespeakHereBoy,
    SligBrainlessGamespeakBS,
    SligBrainlessGamespeakSmoBS,
    SligBrainlessGamespeakLookOut,
    SligBrainlessGamespeakBleugh,
    SligBrainlessGamespeakHelp,
    SligPlayerPossessed,
    SligPlayerDepossessed,
    SligPlayerIdle,
    SligPlayerMovement,
    SligPlayerSkidStart,
    SligPlayerSkidStop,
    SligPlayerSkidTurn,
    SligPlayerGamespeak,
    SligPlayerLeverRight,
    SligPlayerLeverLeft,
    SligPlayerDeathDepossessed,
    SligPlayerAim,
    SligPlayerFire,
    SligPlayerCease,
    SligPlayerStepBack,
    SligPlayerElectricElevator,
    SligPlayerToElectricElevatorLeft,
    SligPlayerToElectricElevatorRight,
    SligPlayerFromElectricElevatorLeft,
    SligPlayerFromElectricElevatorRight,
    SligPlayerPulleyElevator,
    SligPlayerToPulleyElevatorLeft,
    SligPlayerToPulleyElevatorRight,
    SligPlayerFromPulleyElevatorLeft,
    SligPlayerFromPulleyElevatorRight,
    SligDeathShotFront,
    SligDeathShotBack,
    SligDeathGrinder,
    SligDeathZap,
    SligDeathZapGib,
    SligDeathGib,
    SlogChainedSleep,
    SlogChainedIdle,
    SlogChainedAngry,
    SlogAttackRun,
    SlogAttackGetUnderTarget,
    SlogAttackUnderTarget,
    SlogAttackLostTarget,
    SlogExitFrontFacingKennel,
    SlogExitSidewaysKennel,
    SlogEatMoveToTarget,
    SlogFollowIdle,
    SlogFollowWalk,
    SlogFollowRun,
    SlogFollowAttackRun,
    SlogBrainlessJumpUp,
    SlogBrainlessWake,
    SlogBrainlessTurn,
    SlogBrainlessSkidTurn,
    SlogBrainlessSkidStop,
    SlogBrainlessBark,
    SlogBrainlessSpecialBark,
    SlogBrainlessGrowl,
    SlogBrainlessScratch,
    SlogBrainlessCloseMouth,
    SlogBrainlessEat,
    SlogBrainlessRipApart,
    SlogBrainlessShred,
    SlogBrainlessLeap,
    SlogBrainlessLand,
    SlogBrainlessFall,
    SlogBrainlessSwapSpline,
    ScrabPatrolIdle,
    ScrabPatrolWalk,
    ScrabSentryIdle,
    ScrabSentryDropDown,
    ScrabAttackRun,
    ScrabAttackRunToLastAbePosition,
    ScrabFightWalk,
    ScrabFightIdle,
    ScrabFightCharge,
    ScrabFightWinner,
    ScrabFightLoser,
    ScrabFightMudokonSlaveRun,
    ScrabFightMudokonSlaveIdle,
    ScrabFightMudokonSlaveWait,
    ScrabDanceDance,
    ScrabDanceMoveToTarget,
    ScrabChantToHowl,
    ScrabChantHowlIdle,
    ScrabChantFromHowl,
    ScrabWanderIdle,
    ScrabWanderWalk,
    ScrabElevatorWaiting,
    ScrabBrainlessTurn,
    ScrabBrainlessPierce,
    ScrabBrainlessSkewer,
    ScrabBrainlessHop,
    ScrabBrainlessFall,
    ScrabBrainlessLand,
    ScrabBrainlessRoar,
    ScrabBrainlessRideLift,
    ScrabBrainlessExitLift,
    ScrabBrainlessBark,
    ParamiteFollowIdle,
    ParamiteFollowFlee,
    ParamiteFollowFollow,
    ParamiteFollowLostTarget,
    ParamiteFollowWaitForAbe,
    ParamiteFollowReturnToStartPosition,
    ParamiteFollowReturnToFollow,
    ParamiteCorneredIdle,
    ParamiteCorneredHiss,
    ParamiteChaseRun,
    ParamiteChaseLostTarget,
    ParamiteDropDown,
    ParamiteDropDownLandLeft,
    ParamiteDropDownLandRight,
    ParamiteEatMoveToTarget,
    ParamiteStungScratch,
    ParamiteDeathBees,
    ParamiteDeathImpender,
    ParamiteSearchRunToLastAbePosition,
    ParamiteSearchIdle,
    ParamiteSearchWalk,
    ParamiteBrainlessTurn,
    ParamiteBrainlessPump,
    ParamiteBrainlessUnpump,
    ParamiteBrainlessPounce,
    ParamiteBrainlessJump,
    ParamiteBrainlessEat,
    ParamiteBrainlessEatStop,
    ParamiteBrainlessHissAny,
    ElumEnterScene,
    ElumUnmountedFollowIdle,
    ElumUnmountedFollowWalk,
    ElumUnmountedFollowWalkClose,
    ElumUnmountedFollowWait,
    ElumUnmountedHoneyWalk,
    ElumUnmountedHoneyEat,
    ElumUnmountedElevatorCentre,
    ElumUnmountedElevatorRide,
    ElumUnmountedAbeDead,
    ElumBrainlessTurn,
    ElumBrainlessScratch,
    ElumBrainlessShake,
    ElumBrainlessStepForward,
    ElumBrainlessSpeak,
    ElumBrainlessHowlLoop,
    ElumDeathGib,
    AbeElumMountLeft,
    AbeElumMountRight,
    AbeElumIdle,
    AbeElumMovement,
    AbeElumTurn,
    AbeElumSkidStop,
    AbeElumSkidTurn,
    AbeElumSkidStart,
    AbeElumHop,
    AbeElumLeap,
    AbeElumHopFall,
    AbeElumLeapFall,
    AbeElumFall,
    AbeElumLand,
    AbeElumDismountLeft,
    AbeElumDismountRight,
    AbeElumGamespeakHello,
    AbeElumGamespeakFart,
    AbeElumGamespeakWhistle1,
    AbeElumGamespeakWhistle2,
    AbeElumGamespeakFollowMe,
    AbeElumGamespeakWait,
    AbeElumGamespeakLaugh,
    AbeElumGamespeakAllOYa,
    AbeElumGamespeakChant,
    AbeElumPossession,
    AbeElumPostPossession,
    AbeElumDeathExplosion,
    AbeElumDeathShotLeft,
    AbeElumDeathShotRight,
    AbeElumDeathShotIdle,
    AbeElumFromSidewaysDoor,
    AbeElumDeathShotRunning,
    ChantBirdIdle,
    ChantBirdFly,
    ChantBirdFlyAway,
    ChantBirdFlyAwayWait,
    ChantBirdFlyBack,
    ChantBirdFlyBackRespawn,
    ChantBirdFlyBackRespawnWait,
    ChantBirdPause,
    ChantBirdHitAbe,
    ChantBirdLand,
    ChantBirdFlyAwayNoReturn,
    ChantBirdCircling,
    ElumBellIdle,
    ElumBellStrike,
    SligLockOff,
    SligLockIdle,
    SligLockHello,
    SligLockBS,
    SligLockSmoBS,
    SligLockCorrect,
    SligLockDoSequence,
    SligLockRestart,
    LeverIdle,
    LeverPullLeftAbe,
    LeverPullRightAbe,
    LeverPullLeftSlig,
    LeverPullRightSlig,
    DoorOpen,
    DoorClosed,
    TrapdoorActivate,
    TrapdoorActivateOpen,
    TrapdoorActivateClosed,
    TrapdoorOpen,
    TrapdoorClosed,
    TrapdoorPattern,
    TrapdoorPatternOpen,
    TrapdoorPatternClosed,
    TrapdoorIdle,
    ChantSuppressorIdle,
    ChantSuppressorAlterted,
    ChanttelleIdle,
    ChanttelleAlterted,
    ProximityMineIdle,
    FlyingMineIdle,
    TimedMineIdle,
    TimedMineActivated,
    ToggleMineActivated,
    ToggleMineDeactivated,
    ToggleMineExplode,
    BoombatIdle,
    BoombatActivated,
    BoombatFly,
    ElectricGateOn,
    ElectricGateOff,
    PortalIdle,
    PortalOpening,
    PortalOpen,
    PortalClosing,
    PortalClosed,
    PortalBirdFlyBack,
    PortalReset,
    ChimeBellIdle,
    ChimeBellPlayTune,
    ChimeBellPlayRandom,
    ChimeBellTunePlayed,
    ElevatorIdle,
    CargoElevatorClearSlaves,
    CargoElevatorOpen,
    CargoElevatorOpenDoors,
    CargoElevatorClosed,
    CargoElevatorCloseDoors,
    CargoElevatorLiftFlaps,
    CargoElevatorLowerFlaps,
    CargoElevatorMoveIn,
    CargoElevatorMoveOut,
    BeeInHive,
    BeeOutsideHive,
    BeeChase,
    BeeExit,
    BeeDead,
    GrinderFast,
    GrinderSlow,
    GrinderPulseFast,
    GrinderPulseSlow,
    RockFlight,
    RockDormant,
    MeatFlight,
    MeatDormant,
    CoinFlight,
    GrenadeDormant,
    GrenadeInert,
    GrenadeLive,
    GrenadeDispenserIdle,
    GrenadeDispenserDispense,
    ImpenderSlopePolesUp,
    ImpenderSlopePolesDown,
    ImpenderSlopePolesDescend,
    RingPullIdle,
    RingPullPulled,
    FlintLockIdle,
    FlintLockActivated,
    ZulagLockIdle,
    ZulagLockActive,
    SlogKennelIdle,
    SlogKennelOpening,
    SlogKennelSpawning,
    ElumMounted,
    ElumUnmountedFollowRun,
    AbeMount,
    SlogDeathShotFront,
    SlogDeathShotBack,
    SlogDeathExplosion,
    SlogDeathZap,
    SlogDeathZapGib,
    SlogEatSkidTurn,
    AbeDismount,
    SlogAttackUnderTargetGroup,
    MudokonNativeInterrupted,
    ElumUnmount,
    AbeEmpty,
    ElumEmpty,
    MudokonSlaveBrainlessUncrouchTurn,
    SligBrainlessBonk,
    SligElevatorWait,
    MudokonSlaveWalkToAbeCorpse,
    SligDeathShotWiggle,
    SligPlayerReload,
    SligChaseRunToShadowZone,
    AbeElumHitWall,
    SligDeathShrykull,
    SligDeathShrykullGib,
    SlogDeathShrykull,
    SlogDeathShrykullGib,
    SlogAttackTargetDropDownDelay,
    SlogChainedAngryIdle,
    SlogKennelWarning,
    SlogReturnToInitialPosition,
    SlogBrainlessBeaten,
    MudokonSlaveGetUpForKillBySlog,
    SlogBrainlessJumpUpNoAttack,
    ScrabAttackDelay,
    ScrabBrainlessTurnFast,
    AbeDeathRagdoll,
    SligShootAimIdle,
    SlogAttackPause,
    ParamiteChasePause,
    MudokonSlaveDeathChoke,
    ParamiteDeathGrinder,
    SligBoardroomRun,
    RFCheckPointActive,
    RFCheckPointInactive,
    RFCheckPointTransition,
    AbeTrip,
    ParamiteBrainlessStep,
    SligPlayerTurn,
    SligBoardroomIdle,
    ScrabBrainlessSpinStart,
    ScrabBrainlessSpinStop,
    ScrabBrainlessPostSpin,
    SligShootZReload,
    ScrabBrainlessCentreOnLift,
    GlukkonIdle,
    GlukkonDeathZap,
    ParamiteStungScratchStop,
    AbeElumZap,
    AbeGamespeakFartPuzzle,
    SlogFollowRideElevator,
    SlogFollowCentreOnElevator,
    SlogFollowWait,
    ParamiteHiveWalk,
    AbeElumTeeter,
    SligDeathBees,
    StateDrivenDefault,
    SligPlayerPushWall,
    SligPlayerPushWallStop,
    AbeHitWallStart,
    AbeHitWallFall,
    AbeHitWallLand,
    ImpenderIdle,
    ImpenderRolling,
    AbeGamespeakFartPuzzleCrouch,
    SligPlayerDepossessedToIdle,
    SligPlayerTurnToAction,
    ElumBrainlessFall,
    ElumBrainlessLand,
    ParamiteFollowLostTargetClearEdge,
    ToggleMineActivating,
    DirectoryIdle,
    DirectoryActivate,
    DirectoryInfoBlendIn,
    DirectoryTextBlendIn,
    DirectoryInUse,
    DirectoryChimeBellsPlay,
    DirectoryNativePasswordPlay,
    DirectoryTextBlendOut,
    DirectoryInfoBlendOut,
    DirectoryDeactivate,
    AbeCrouchedTurnToAction,
  }

  // --------------------------------------------------------

  // State Machine Object State structure
  public class StateMachineObjectState : ScriptedObjectState
  {
    /// <summary>
    /// Written at the head of the stream by IO() but never compared on read, so changing the field
    /// layout cannot be told apart from an older save by this value alone.
    /// </summary>
    private const int nVersion = 0;

    /// <summary>
    /// Only enum values are saved, never the JAWState objects, because those hold delegates;
    /// RestoreStateMachine maps them back through the state dictionary.
    /// </summary>
    public SMStates m_savedCurrentState;
    public SMStates m_savedNextState;
    public bool m_savedReEntrantState;
    public bool m_savedStateTransition;
    /// <summary>
    /// Holds the enum queue only. StoreState never saves entries queued through the Action
    /// overloads, which go into m_queueStates alone.
    /// </summary>
    public SMStates[] m_savedSMStates;

    public StateMachineObjectState() { }

    public StateMachineObjectState(StateMachineObjectState state)
      : base(state)
    {
      m_savedCurrentState = state.m_savedCurrentState;
      m_savedNextState = state.m_savedNextState;
      m_savedReEntrantState = state.m_savedReEntrantState;
      m_savedStateTransition = state.m_savedStateTransition;
      // Copies the array reference, not its elements, so the clone and the source share one queue
      // snapshot. StoreState replaces the array with a new ToArray() result on each call, which
      // keeps them from interfering.
      m_savedSMStates = state.m_savedSMStates;
    }

    // --------------------------------------------------------

    /// <summary>
    /// Implementation of abstract method to clone the object state
    /// </summary>
    public override ScriptedObjectState Clone()
    {
      return new StateMachineObjectState(this);
    }

    /// <summary>
    /// Implementation of abstract method to read or write the object state data
    /// </summary>
    public override void IO()
    {
      int version = StateMachineObjectState.nVersion;

      // Read and write share this code, so the order of the calls below is the stream format.
      // Reordering them makes older saves load into the wrong fields.
      IOStream.IO(ref version);

      IOStream.IOEnum<SMStates>(ref m_savedCurrentState);
      IOStream.IOEnum<SMStates>(ref m_savedNextState);
      IOStream.IO(ref m_savedReEntrantState);
      IOStream.IO(ref m_savedStateTransition);
      IOStream.IOEnum<SMStates>(ref m_savedSMStates);

      // The base data comes after this class's fields, so it must stay last to keep the layout
      // stable.
      base.IO();
    }

    /// <summary>
    /// Implementation of abstract method can be used to implement code for quick lookup in test mode to confirm it exists in the save load registry
    /// </summary>
    public override SaveLoad.ClassID GetClassID()
    {
      return SaveLoad.ClassID.StateMachineObjectState;
    }
  }

  // --------------------------------------------------------

  /// <summary>
  /// Dictionary of our states
  /// Provided we are not extending our dictionary, the m_dictStates should mirror our SMState enum
  /// </summary>
  private Dictionary<SMStates, JAWState> m_dictStates;

  /// <summary>
  /// A reference to the current state in our dictionary
  /// </summary>
  public JAWState m_cCurrentState;

  /// <summary>
  /// A reference to the current state of our state machine
  /// </summary>
  public SMStates m_eCurrentState;

  /// <summary>
  /// When using this interface, CurrentState must be != to NextState
  /// if CurrentState != NextState, then we process the transition of one state to another
  /// </summary>
  protected JAWState m_cNextState;
  /// <summary>
  /// Kept alongside m_cNextState because saving can only store the enum form.
  /// </summary>
  protected SMStates m_eNextState;

  /// <summary>
  /// Flag that tells us if we can do a reentrant of a state, a reentrant state is when we transition from one state to the same state
  /// normally CurrentState != NextState cannot transition to the same state but in this case we can if this is true
  /// </summary>
  private bool m_bReEntrantState;

  /// <summary>
  /// Flag to tell us when we have transitioned from one state to another, when this is true then call either NextState
  /// or IgnoreNextState, this will transition from one state to another again
  /// </summary>
  private bool m_bStateTransition;

  /// <summary>
  /// Used for debugging, to turn off debug output set this to false
  /// </summary>
  public bool m_bDebugOutput;

  /// <summary>
  /// A queue of all our states that we currently have queued up
  /// Enqueue(), Dequeue()
  /// </summary>
  protected Queue<JAWState> m_queueStates = new Queue<JAWState>();
  /// <summary>
  /// Runs in step with m_queueStates when enum-based methods are used. The Action-based SetState
  /// and EnqueueState push only to m_queueStates, so after they are used the two queues can hold
  /// different counts.
  /// </summary>
  protected Queue<SMStates> m_queueSMStates = new Queue<SMStates>();

  // --------------------------------------------------------

  /// <summary>
  /// A flag that indicates we are transitioning from one state to another
  /// </summary>
  public bool InStateTransition
  {
    get { return m_bStateTransition; }
    set { m_bStateTransition = value; }
  }

  /// <summary>
  /// Property that indicates if we have more than one state queued up
  /// </summary>
  protected bool StatesAreQueued
  {
    get
    {
      if (m_queueStates.Count > 0)
      {
        return true;
      }
      return false;
    }
  }

  // --------------------------------------------------------

  /// <summary>
  /// Default enter function used by the default single state machine created in Awake()
  /// </summary>
  protected void DefaultEnter()
  {
    
  }

  /// <summary>
  /// Default execute function used by the default single state machine created in Awake()
  /// </summary>
  protected void DefaultExecute()
  {
    
  }

  /// <summary>
  /// Default exit function used by the default single state machine created in Awake()
  /// </summary>
  protected void DefaultExit()
  {
    
  }

  // --------------------------------------------------------

  /// <summary>
  /// Initialise the State Machine with the ability to set a default enter, execute, exit function (Single State machine
  /// will only have a default state, no state switching is available)
  /// </summary>
  public void Init( Action cEnter, Action cExecute, Action cExit )
  {
    // The current and next states share one object, so the first CheckStateChange finds no
    // transition and cEnter runs only once.
    m_cCurrentState = new JAWState( cEnter, cExecute, cExit );
    m_cNextState = m_cCurrentState;
    m_cCurrentState.m_cEnter( );
  }

  /// <summary>
  /// Initialise the State Machine using a Dictionary organisation of states, the initial state must be an entry in the dictionary
  /// </summary>
  public void Init( Dictionary<SMStates, JAWState> dictStates, SMStates eInitialState )
  {
    // The field initialisers normally create both queues. These checks only matter if something
    // has set them to null before Init is called.
    if( m_queueStates == null )
    {
      m_queueStates = new Queue<JAWState>();
    }
	  if (m_queueSMStates == null)
	  {
		  m_queueSMStates = new Queue<SMStates>();
    }

    m_dictStates = dictStates;
    // Throws KeyNotFoundException if eInitialState is not in the dictionary.
    m_cCurrentState = m_cNextState = m_dictStates[eInitialState];
    // Looks up the key by its JAWState reference, not by using eInitialState directly. If two keys
    // share one JAWState, the first match in enumeration order wins, so the result may be a
    // different key from the one passed in.
    m_eCurrentState = m_eNextState = m_dictStates.FirstOrDefault( x => x.Value == m_cNextState ).Key;
	  // Enter runs directly here rather than through CheckStateChange, because the current and
	  // next states are already the same object and the loop would not run.
	  m_cCurrentState.m_cEnter( );
  }

  /// <summary>
  /// Allows re-initialisation of the state machine whilst the game is running, this can be used to reset a state machine to a specific state and remove
  /// all other running states
  /// </summary>
  public virtual void ReInitStateMachine( SMStates eState )
  {
    // The queues are cleared before Exit, so exit code that enqueues a state keeps that state in
    // the queue.
    m_queueStates.Clear( );
    m_queueSMStates.Clear( );
    m_bStateTransition = false;

    m_bReEntrantState = false;
    // This runs the old state's exit. Any transition that was pending in m_cNextState is dropped
    // without its Enter ever running.
    m_cCurrentState.m_cExit( );
    
    // Throws if eState has no entry, and at that point the old state has already exited.
    m_cCurrentState = m_cNextState = m_dictStates[eState];
    m_eCurrentState = m_eNextState = m_dictStates.FirstOrDefault( x => x.Value == m_cNextState ).Key;
    m_cCurrentState.m_cEnter( );
  }

  // --------------------------------------------------------

  /// <summary>
  /// Method to set the state using an enumerator, this method must be used when using a state machine that has an internal
  /// enum Dictionary within the extent class.  If the state provided does not exist, the request is ignored.
  /// </summary>
  public virtual void SetState( SMStates eState, bool bReEntrantState = false, bool bIgnoreQueue = false )
  {
    // This clears the transition flag on every call, even when eState is not in the dictionary and
    // nothing else changes.
    m_bStateTransition = false;

    if( m_dictStates.ContainsKey( eState ) )
    {
      // When the queue is non-empty, the oldest queued state goes next and eState joins the back
      // of the queue. With queue [A] and SetState(B), A runs next and the queue becomes [B].
      // Passing bIgnoreQueue jumps straight to eState and leaves the queue as it is.
      if( m_queueStates.Count > 0 && !bIgnoreQueue )
      {
        m_cNextState = m_queueStates.Dequeue();
		    // This dequeues the enum queue in step with the object queue. A state queued by the
		    // Action overloads has no enum entry, so an empty enum queue is left as it is.
		    if (m_queueSMStates.Count > 0)
		    {
		      m_eNextState= m_queueSMStates.Dequeue();
		    }

        m_queueStates.Enqueue( m_dictStates[eState] );
		    m_queueSMStates.Enqueue(eState);
      }
      else
      {
        m_cNextState = m_dictStates[eState];
        m_eNextState = eState;
      }
    
      // This is set only when the state is found. An unknown eState leaves the previous re-entrant
      // request in place.
      m_bReEntrantState = bReEntrantState;
    }
  }

  /// <summary>
  /// Method to set the current state, if no state machine dictionary is being used for the state machine, this method provides
  /// a simple method of setting the required state
  /// </summary>
  public virtual void SetState( Action cEnter, Action cExecute, Action cExit )
  {
    m_bStateTransition = false;

    // This uses the same queue rule as the enum overload. The new state goes into m_queueStates
    // alone; as in NextState, the enum queue is dequeued on its own when it holds an entry.
    if( m_queueStates.Count > 0 )
    {
      m_cNextState = m_queueStates.Dequeue();
      m_queueStates.Enqueue(new JAWState( cEnter, cExecute, cExit ));
      if (m_queueSMStates.Count > 0)
      {
        m_eNextState = m_queueSMStates.Dequeue();
      }
    }
    else
    {
      m_cNextState = new JAWState( cEnter, cExecute, cExit );
    }
  }

  // --------------------------------------------------------

  /// <summary>
  /// Method for checking state transitions, if our current state != next state for any reason we run our
  /// transition to implement the change in state
  /// </summary>
  public void CheckStateChange()
  {
    // This forces an exit and re-entry even when the current and next states are the same object.
    // The placeholder JAWState never equals any real state, so the loop below always runs at least
    // once.
    if( m_bReEntrantState )
    {
      // This calls Exit without the null check that the loop uses, so it relies on Exit itself
      // handling a state with no exit delegate.
      m_cCurrentState.Exit();

      // Cannot transition from the same, so we replace it with an empty state
      m_cCurrentState = new JAWState();
      m_bReEntrantState = false;
    }

    // State Machine transition
    while( m_cCurrentState != m_cNextState )
    {
      // This skips the placeholder state and states without an exit action.
      if( m_cCurrentState.m_cExit != null )
      {
        m_cCurrentState.Exit();
      }
      m_cCurrentState = m_cNextState;

      if (m_dictStates != null)
      {
        // When no entry matches, such as a state built from Actions, FirstOrDefault returns the
        // default key SMStates.None.
        m_eCurrentState = m_dictStates.FirstOrDefault(x => x.Value == m_cNextState).Key;
	    }

      m_cCurrentState.Enter();
    }
  }

  // --------------------------------------------------------

  /// <summary>
  /// Awake handling for the state machine, checks to see if we have a state machine dictionary defined, if we do not
  /// then we create a simple default state machine
  /// </summary>
  public override void Awake()
  {
    base.Awake();

    // A subclass that calls Init with its own dictionary before base.Awake runs skips this
    // fallback.
    if (m_dictStates == null)
    {
      var tmp = new Dictionary<SMStates, JAWState>() { { SMStates.StateDrivenDefault, new JAWState(DefaultEnter, DefaultExecute, DefaultExit) } };
      Init(tmp, SMStates.StateDrivenDefault);
    }
  }

  /// <summary>
  /// Base update method, checks to see what state we are in and whether any transitions are available
  /// </summary>
  public virtual void Update()
  {
    // This skips the execute step for states that have no execute delegate, such as the
    // placeholder made for re-entry.
    if( m_cCurrentState.m_cExecute != null )
    {
      m_cCurrentState.Execute();
    }

    // The transition runs after Execute, so a state change requested during Execute takes effect
    // in the same frame and the new state's Execute runs next frame.
    CheckStateChange();
  }

  /// <summary>
  /// Enqueue a state that we wish to go to using an action set
  /// </summary>
  protected void EnqueueState( Action cEnter, Action cExecute, Action cExit )
  {
    m_queueStates.Enqueue(new JAWState( cEnter, cExecute, cExit ));
  }

  /// <summary>
  /// Enqueue a state that we wish to go to using an enum, maps to the dictionary in the extended class
  /// </summary>
  protected void EnqueueState( SMStates eState )
  {
    // Throws KeyNotFoundException for a state that is not in the dictionary, and in that case
    // neither queue is changed.
    m_queueStates.Enqueue(m_dictStates[eState]);
	m_queueSMStates.Enqueue(eState);
 }

  /// <summary>
  /// Method to call when we wish to move to the next state in our queue
  /// Will check for one state in the queue
  /// </summary>
  protected void NextState()
  {
    if( m_queueStates.Count > 0 )
    {
      m_cNextState = m_queueStates.Dequeue();
      // This sets the re-entrant flag so that a dequeued state is entered again even when it is
      // the state that is already current.
      m_bReEntrantState = true;
    }
	// The enum queue is checked on its own. If only Action states were queued, m_eNextState keeps
	// its old value.
	if (m_queueSMStates.Count > 0)
	{
	  m_eNextState = m_queueSMStates.Dequeue();
    }
  }

  /// <summary>
  /// Method to call if he wish to clear our entire state queue
  /// </summary>
  protected void ClearStateQueue()
  {
    m_queueStates.Clear();
    m_queueSMStates.Clear();
  }

  // --------------------------------------------------------

  private void RestoreStateMachine(StateMachineObjectState state)
  {
    // The queues are cleared first so that the restored queue replaces live entries instead of
    // being added to them.
    ClearStateQueue( );

    m_eCurrentState = state.m_savedCurrentState;
    m_eNextState = state.m_savedNextState;
    // This swaps the state objects directly with no Exit or Enter call, so the code inside a
    // state's enter or exit does not run on load. Throws if a saved state has no entry in this
    // machine's dictionary.
    m_cCurrentState = m_dictStates[m_eCurrentState];
    m_cNextState = m_dictStates[m_eNextState];
    m_bReEntrantState = state.m_savedReEntrantState;
    m_bStateTransition = state.m_savedStateTransition;

    // Throws if the saved array is null. The order is kept, so the first saved entry is dequeued
    // first.
    foreach( SMStates eSMState in state.m_savedSMStates )
    {
      m_queueSMStates.Enqueue(eSMState);
      m_queueStates.Enqueue(m_dictStates[eSMState]);
    }
  }

  public override bool StoreState()
  {
    if (ObjectState == null)
    {
      // This creates the saved state on first use. If ObjectState already holds some other
      // ScriptedObjectState type, the cast below gives null.
      ObjectState = new StateMachineObjectState();
    }
    StateMachineObjectState state = ObjectState as StateMachineObjectState;

    state.m_savedCurrentState = m_eCurrentState;
    state.m_savedNextState = m_eNextState;
    state.m_savedReEntrantState = m_bReEntrantState;
    state.m_savedStateTransition = m_bStateTransition;
    // ToArray gives a snapshot in dequeue order, so later changes to the live queue do not affect
    // what was stored.
    state.m_savedSMStates = m_queueSMStates.ToArray( );

    // The base store runs after this class's fields are filled in, so any base step that uses
    // ObjectState sees the current values.
    base.StoreState();

    return true;
  }

  public override void RestoreState( bool bForceRestore = false )
  {
    // This skips the restore for objects that reset on level load, unless a forced restore is
    // asked for.
    if (!bForceRestore && WillResetOnLevelLoad())
    {
      return;
    }

    StateMachineObjectState state = ObjectState as StateMachineObjectState;

    // The base data is restored before the machine, so base fields are already in place when the
    // state objects are swapped back.
    base.RestoreState( bForceRestore );

    RestoreStateMachine(state);
  }

  public override bool UpdateState()
  {
    return StoreState( );
  }


  public virtual void OnAnimatorIK( int nLayer )
  {}

  public virtual void OnCollisionEnter( Collision cCollision )
  {}

  public virtual void OnCollisionStay( Collision cCollision )
  {}

  public virtual void OnCollisionExit( Collision cCollision )
  {}

  public virtual void OnTriggerEnter( Collider cCollider )
  {}

  public virtual void OnTriggerExit( Collider cCollider )
  {}

  public virtual void OnControllerColliderHit(ControllerColliderHit cControllerColliderHit)
  {}

  public virtual void OnEnable()
  {
  }
}
