/*
 * Drives one scrab enemy through a table of named states, each with enter, execute and exit
 * handlers. Start builds the table and the inherited state machine runs it. Execute handlers poll
 * the senses each frame: other scrabs on the same spline, pick-up noises, vision, sounds and
 * chanting. They then call GoTo methods, which pick the next state from facing, range, edge and
 * wall checks. One-shot states such as turn, roar, bark and hop continue by popping a queued
 * state, or, when none is queued, by running the continuation held in m_eExitState through
 * ProcessExitState. The current target in m_sDisturbedEventData links the handlers, two fighting
 * scrabs write into each other's fields, and ScrabObjectState carries all of this through save and
 * restore.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Besides the state handlers, the class answers damage messages through TakeDamageInterface and
/// keeps every live instance in the static m_lstScrabs registry.
/// </summary>
public class Scrab : Character, AIMessageDamage
{
    /// <summary>
    /// Read once in Start to choose the first state. Patrol also locates the patrol zone, and
    /// Elevator changes how BrainlessExitLiftEnter treats the first elevator the scrab leaves.
    /// </summary>
    public enum InitialState
    {
        Patrol,
        Sentry,
        Elevator,
        FightMudokon
    }

    /// <summary>
    /// Each Enter handler writes the brain for its group of states. Update reads it to choose a
    /// music event and to accumulate run distance. Pick-up outcomes read it to choose the exit
    /// continuation, and the landing handler reads it to choose between attack and wander.
    /// </summary>
    public enum ScrabBrain
    {
        Patrol,
        Sentry,
        Wander,
        Attack,
        Dance,
        Chant,
        Fight,
        FightMudokonSlave,
        Elevator
    }

    public InitialState m_eInitialState;
    public ScrabBrain m_eBrain;

    /// <summary>
    /// Names the continuation that ProcessExitState runs once a one-shot state (turn, roar, bark,
    /// hop) ends with nothing queued. The caller sets it right after switching to the one-shot
    /// state.
    /// </summary>
    public enum ExitState
    {
        GoToAttack,
        GoToAttackInit,
        GoToDance,
        GoToWander,
        GoToFightScrab,
        GoToFightMudokonSlaveInit,
        GoToFightMudokonSlave,
        GoToSentryChase,
        ExitElevator,
        DoDisturbedPickUpOutcome,
        GoToPatrol,
        GoToAttackDelay,
        GoToAttackOnLift,
        GoToLift,
        GoToFightScrabCharge,
        GoToPostSpinAttack,
    }
    /// <summary>
    /// Persists across states and through save and restore. ProcessExitState does not clear it, so
    /// it keeps its value until a handler assigns a new one.
    /// </summary>
    ExitState m_eExitState;

    /// <summary>
    /// The names double as animator parameter names: Awake hashes each one, and SetAnimatorFlag
    /// passes ToString() to the animator. Declaration order is the index into m_animatorFlagHashes.
    /// None and NumItems are markers that are never sent as flags.
    /// </summary>
    public enum AnimatorFlag
    {
        None,
        tIdle,
        tMovement,
        tTurn,

        tDance,
        tEat,

        tHop,
        tPierce,
        tSkewer,

        tLoser,
        tWinner,

        tHowlStart,
        tHowlStop,
        tRoar,
        tBark,

        tFall,
        tLand,

        tTurnFast,
        tCharge,
        NumItems
    }

    /// <summary>
    /// Bounds for the random patrol pause. PatrolIdleEnter draws from the Left pair when facing
    /// right and from the Right pair otherwise.
    /// </summary>
    public float m_fPatrolWaitLeftMin = 1.0f;
    public float m_fPatrolWaitLeftMax = 2.0f;
    public float m_fPatrolWaitRightMin = 1.0f;
    public float m_fPatrolWaitRightMax = 2.0f;

    // for follow & dance
    private Timer m_cFollowTimer = TimerManager.GetTimer();
    public float m_fFollowTime;
    private Timer m_cFollowPauseTimer = TimerManager.GetTimer();
    public float m_fFollowPauseTime;

    private Timer m_cFollowDanceTimer = TimerManager.GetTimer();
    private const float m_fFollowDanceTime = 1.0f;
    public float m_fFollowRoarCooldown;
    private const int m_nFollowRoarChance = 26;

    public float m_fFollowSkewerRange;
    /// <summary>
    /// Spline distance at or under which the attack logic picks the skewer over a pierce or a run.
    /// For example, 1.0 apart skewers, while 1.3 apart falls through to the pierce check.
    /// </summary>
    private const float m_fAttackSkewerRange = 1.246f;
    public float m_fFollowPierceRange;
    private const float m_fAttackPierceRange = 1.461f;
    /// <summary>
    /// Approach window passed to IsApproachingAndWithinRange before a pierce is chosen, both
    /// against Abe and against the Mudokon target.
    /// </summary>
    private const float m_fAttackPierceDisplacement = 4.5f;
    /// <summary>
    /// Look-ahead distance for the wall and edge checks that stop wandering, dancing and fight
    /// walking, and for one of the wall checks in GoToAttack.
    /// </summary>
    public float m_fWanderWallEdgeStopRange = 1.0f;

    public float m_fWanderWaitLeftMin = 1.0f;
    public float m_fWanderWaitLeftMax = 2.0f;
    public float m_fWanderWaitRightMin = 1.0f;
    public float m_fWanderWaitRightMax = 2.0f;
    /// <summary>
    /// Half-width of the wander area around m_fWanderCentreSplineDistance. At infinity,
    /// WanderingOutOfRange can never return true.
    /// </summary>
    public float m_fWanderRange = float.PositiveInfinity;

    /// <summary>
    /// Edge look-ahead used while chasing or piercing. On an edge the scrab hops if WillMakeJump
    /// finds floor, and otherwise gives up.
    /// </summary>
    public float m_fChaseEdgeRange = 1.0f;

    /// <summary>
    /// Defaults to the 0.1 tolerance, so a dance starts only when the scrab is within 0.1 spline
    /// units of its target.
    /// </summary>
    public float m_fDanceRange = m_fFightRangeTolerance;

    /// <summary>
    /// Started with a random length between m_fChantHowlMin and m_fChantHowlMax each time the howl
    /// idle begins.
    /// </summary>
    private Timer m_cHowlTimer = TimerManager.GetTimer();
    public float m_fChantHowlMin = 0.5f;
    public float m_fChantHowlMax = 1.0f;

    /// <summary>
    /// State to return to once Abe stops chanting. GoToChant records it, and ChantFromHowlExecute
    /// restores it.
    /// </summary>
    private JAWStateMachine.SMStates m_ePreStateChangeState;

    /// <summary>
    /// Parent transform whose child particle systems make the fight trail. Start requires it to be
    /// assigned, because it calls GetComponentsInChildren on it.
    /// </summary>
    public Transform m_cFightParticleSystem;
    private List<ParticleSystem> m_lstFightParticleSystems = new List<ParticleSystem>();
    /// <summary>
    /// When false, DisturbedByScrab never reports another scrab, so this scrab never starts a fight
    /// itself.
    /// </summary>
    public bool m_bCanFight = true;
    /// <summary>
    /// Largest spline distance at which another scrab on the same spline triggers a fight.
    /// </summary>
    public float m_fFightRange = 8.0f;
    /// <summary>
    /// Shared small tolerance. It is the animator cross-fade time for spin and patrol idle, the
    /// default dance range and the fight-walk slack, and it is passed to Init.
    /// </summary>
    private const float m_fFightRangeTolerance = 0.1f;
    /// <summary>
    /// Jump length the hop animation covers unscaled. The hop scales root motion by actual length
    /// divided by this.
    /// </summary>
    private const float m_fAnimatedJumpDisplacement = 4.0f;
    /// <summary>
    /// Spline distance at or under which a charging scrab resolves into the winner or loser state.
    /// </summary>
    private float m_fFightStartRange = 1.0f;
    /// <summary>
    /// Set by GoToFightScrab and cleared by the winner and loser exit handlers. It keeps two scrabs
    /// from pulling each other into a fight more than once.
    /// </summary>
    public bool m_bFighting;
    /// <summary>
    /// Chosen in FightIdleExecute: the scrab that sees its opponent in position first wins, and it
    /// sets the opponent to false.
    /// </summary>
    public bool m_bFightWinner;

    /// <summary>
    /// Becomes true on the first sentry trigger. Later triggers skip the roar and chase setup, and
    /// Update posts the attack-hit music while it holds.
    /// </summary>
    private bool m_bSentryTriggered;
    /// <summary>
    /// Picks among roar, bark and turn each time the sentry idle timer runs out.
    /// </summary>
    private AnimationRandomiser m_cSentryRandomiser;
    private Timer m_cSentryTimer = TimerManager.GetTimer();
    public float m_fSentryIdleMinWait = 0.5f;
    public float m_fSentryIdleMaxWait = 2.0f;
    /// <summary>
    /// Jump length the scrab aims for. WillMakeJump may extend it by the controller radius into
    /// m_fActualJumpDisplacement.
    /// </summary>
    public float m_fDesiredJumpDisplacement = m_fAnimatedJumpDisplacement;
    private float m_fActualJumpDisplacement = m_fAnimatedJumpDisplacement;

    /// <summary>
    /// Animator speed-parameter values. Walk is 0 and run is 1, written to fSpeedAnimator by
    /// movement Enter handlers.
    /// </summary>
    private const float m_fSpeedWalk = 0.0f;
    private const float m_fSpeedRun = 1.0f;

    // timer used for the scrab idle & never used otherwise
    private Timer m_cWaitTimer = TimerManager.GetTimer();

    /// <summary>
    /// World-space box for hearing pick-up noise. It is rebuilt from the initial extents and
    /// m_vecHearingRangeOffset in Update.
    /// </summary>
    private Bounds m_cHearingRange;
    public Vector3 m_vecHearingExtents;
    public Vector3 m_vecHearingRangeOffset;
    /// <summary>
    /// Copy of the inspector extents taken in Start and used as the size every time the hearing box
    /// is resized.
    /// </summary>
    public Vector3 m_vecInitialHearingExtents;
    private Timer m_cRoarCooldownTimer = TimerManager.GetTimer();
    /// <summary>
    /// Static registry of all live scrabs. Awake adds to it and OnDestroy removes from it, so it
    /// holds exactly the instances between those two calls.
    /// </summary>
    public static List<Scrab> m_lstScrabs = new List<Scrab>(16);
    /// <summary>
    /// Full-path state hashes compared against m_cCurrentStateInfo.nameHash and passed to
    /// CrossFade. Each path must match a layer and state in the animator controller.
    /// </summary>
    private static int m_nIdleState = Animator.StringToHash("Base Layer.Idle");
    private static int m_nMovementState = Animator.StringToHash("Base Layer.Movement");
    private static int m_nFallState = Animator.StringToHash("Airborne.Fall");
    private static int m_nLandState = Animator.StringToHash("Airborne.Land");
    private static int m_nHowlIdleState = Animator.StringToHash("Howl.Idle");
    private static int m_nFightLoserIdleState = Animator.StringToHash("Fight.Loser Idle");
    private static int m_nAttackSkewerState = Animator.StringToHash("Attack.Skewer");
    private static int m_nDanceState = Animator.StringToHash("Dance.Dance");
    private static int m_nSpinState = Animator.StringToHash("Base Layer.Spin");
    private static int m_nRoarState = Animator.StringToHash("Howl.Roar");

    /// <summary>
    /// When the difficulty value is true, the scrab roars before attacking (GoToAttackInit,
    /// ScrabSentryGiveChase).
    /// </summary>
    public DifficultyValuesBool m_cAttackRoar;
    /// <summary>
    /// Difficulty-dependent length of the pawing pause in AttackDelay before the attack begins.
    /// </summary>
    public DifficultyValuesFloat m_cAttackDelay;

    /// <summary>
    /// One message object reused for every hit. Kill and KnockedAbeBack overwrite DamageAmount
    /// before each send.
    /// </summary>
    private TakeDamageMessage m_cScrabDamageMessage;

    /// <summary>
    /// Parameter names without None and NumItems. AnimatorFlag has 20 names, and removing those two
    /// leaves 18, which exactly fills this array.
    /// </summary>
    private string[] m_astrAnimatorFlags = new string[18];
    /// <summary>
    /// Hash for every AnimatorFlag value, indexed by (int)flag, so it has 20 entries including None
    /// and NumItems.
    /// </summary>
    private int[] m_animatorFlagHashes;

    /// <summary>
    /// True while waiting on or riding a lift from the elevator start. DisturbedByScrab ignores
    /// scrabs with this set.
    /// </summary>
    private bool m_bWaitingOnLift = false;
    /// <summary>
    /// Lift station recorded when boarding, compared on exit to tell whether the lift actually
    /// moved. -1 means none recorded.
    /// </summary>
    private int m_nLiftStationDepartedFrom = -1;

    /// <summary>
    /// Mudokon target for the FightMudokon start. FightMudokonSlaveIdleEnter copies it into the
    /// disturbed target.
    /// </summary>
    public Transform m_cFightMudokon;
    /// <summary>
    /// Set in FightIdleEnter. The opponent polls it to know this scrab is ready to charge.
    /// </summary>
    private bool m_bFightInPosition = false;

    /// <summary>
    /// Abe's last recorded spline position and spline. It is refreshed in Update only while the
    /// target is Abe, and it is the destination for AttackRunToLastAbePosition.
    /// </summary>
    private Character.PositionInfo m_sAbePositionInfo = new Character.PositionInfo();

    /// <summary>
    /// Total absolute spline distance run while the brain is Attack. It is reset whenever the brain
    /// is anything else, and reported to CheckSpeedOfTheMudancheeTrophy.
    /// </summary>
    private float m_fSpeedOfTheMudancheeTrophyDistanceRun;

    /// <summary>
    /// Opponent in a scrab fight. Both scrabs point at each other once FightIdleExecute pairs them.
    /// </summary>
    private Scrab cScrabToFight;
    /// <summary>
    /// True from GoToLift until ExitElevator. It keeps Update from calling GoToLift again every
    /// frame while on a lift.
    /// </summary>
    private bool m_bUsingLift = false;

    /// <summary>
    /// Spline distance the wander range is measured from. It stays -1 until a GoToWander call asks
    /// for the centre to be set.
    /// </summary>
    private float m_fWanderCentreSplineDistance = -1.0f;

    public DifficultyValuesInt m_cKnockbackDamage;

    public float m_fVisionRange = 10.0f;

    /// <summary>
    /// Current target and the ear event that found it. Being a struct, whole assignments copy both
    /// fields at once.
    /// </summary>
    private DisturbedEventData m_sDisturbedEventData;
    /// <summary>
    /// Pick-up that caused the last disturbance. Kept so that a turn toward it can re-enter the
    /// pick-up outcome.
    /// </summary>
    private Transform m_cDisturbedByPickUp;
    /// <summary>
    /// One-shot flag set by HitByPickUp and consumed by CheckForHitByPickUp.
    /// </summary>
    private bool m_bHitByPickUp;
    private Timer m_cDelayTimer;
    /// <summary>
    /// Count of lift exits where the lift had left its boarding station, used to decide drop and
    /// wander-over-elevator behaviour.
    /// </summary>
    private int m_nElevatorsExited;

    /// <summary>
    /// Timers and durations declared further down are filled in here, so they exist before Awake
    /// and Start run.
    /// </summary>
    public Scrab()
    {
        m_cDelayTimer = TimerManager.GetTimer();
        m_cPostSpinTimer = TimerManager.GetTimer();
        m_fPostSpinDuration = 1.0f;
        m_cSpinTimer = TimerManager.GetTimer();
        m_fSpinDuration = 0.35f;
        m_cFightMudokonWaitTimer = TimerManager.GetTimer();
        m_fFightMudokonWaitDuration = 1.0f;
    }

    /// <summary>
    /// Registers the scrab, then builds the flag hash table and name list before base.Awake runs.
    /// </summary>
    public override void Awake()
    {
        m_lstScrabs.Add(this);

        // Write index into m_astrAnimatorFlags, which advances only for real flags.
        int nMaxLength = 0;
        string[] astrAnimatorFlags = Enum.GetNames(typeof(AnimatorFlag));
        m_animatorFlagHashes = new int[astrAnimatorFlags.Length];
        for (int i = 0; i < astrAnimatorFlags.Length; ++i)
        {
            m_animatorFlagHashes[i] = Animator.StringToHash(astrAnimatorFlags[i]);

            // Skips the None and NumItems markers. Each of them still gets a hash so that indexing
            // by enum value stays aligned.
            if (astrAnimatorFlags[i] != AnimatorFlag.None.ToString() && astrAnimatorFlags[i] != AnimatorFlag.NumItems.ToString())
            {
                m_astrAnimatorFlags[nMaxLength++] = astrAnimatorFlags[i];
            }
        }

        base.Awake();
    }

    public override void OnDestroy()
    {
        m_lstScrabs.Remove(this);
        base.OnDestroy();
    }

    public override void Start()
    {
        // Collects the trail particle systems once. Save and restore address them by index in this
        // order.
        m_lstFightParticleSystems = m_cFightParticleSystem.GetComponentsInChildren<ParticleSystem>().OfType<ParticleSystem>().ToList();
        m_vecInitialHearingExtents = m_vecHearingExtents;
        // Bounds takes a full size, so the extents are doubled. For example, extents (5,2,1) give
        // a box 10 by 4 by 2 around the offset position.
        m_cHearingRange = new Bounds(transform.position + m_vecHearingRangeOffset, m_vecHearingExtents * 2.0f);

        // Built once with the base damage. Kill later swaps in the difficulty-dependent amount.
        m_cScrabDamageMessage = new TakeDamageMessage(TakeDamageMessage.Types.Scrab, m_cDamagePerHit.GetDifficultyValue(), 0.0f, transform);

        // sentry randomiser
        {
            List<JAWStateMachine.SMStates> states = new List<JAWStateMachine.SMStates>()
            {
                JAWStateMachine.SMStates.ScrabBrainlessRoar,
                JAWStateMachine.SMStates.ScrabBrainlessBark,
                JAWStateMachine.SMStates.ScrabBrainlessTurn
            };
            // Candidate idles the sentry randomly plays. SentryIdleExecute queues a return to
            // SentryIdle after each one.
            m_cSentryRandomiser = new AnimationRandomiser(states, 2);
        }
        // Maps each state-machine state to its enter, execute and exit handlers. Any state set
        // later must appear here.
        Dictionary<JAWStateMachine.SMStates, JAWState> dicStatesNew = new Dictionary<JAWStateMachine.SMStates, JAWState>()
        {
      { JAWStateMachine.SMStates.ScrabPatrolIdle, new JAWState(PatrolIdleEnter,PatrolIdleExecute,PatrolIdleExit) }, // OTHERS
			{ JAWStateMachine.SMStates.ScrabPatrolWalk, new JAWState(PatrolWalkEnter,PatrolWalkExecute,PatrolWalkExit) },
			{ JAWStateMachine.SMStates.ScrabSentryIdle, new JAWState(SentryIdleEnter,SentryIdleExecute,SentryIdleExit) },
			{ JAWStateMachine.SMStates.ScrabSentryDropDown, new JAWState(SentryDropDownEnter,SentryDropDownExecute,SentryDropDownExit) },

			{ JAWStateMachine.SMStates.ScrabAttackRun, new JAWState(AttackRunEnter,AttackRunExecute,AttackRunExit) }, // ATTACK / DANCE
			{ JAWStateMachine.SMStates.ScrabAttackRunToLastAbePosition, new JAWState(AttackRunToLastAbePositionEnter,AttackRunToLastAbePositionExecute,AttackRunToLastAbePositionExit) },
			{ JAWStateMachine.SMStates.ScrabAttackDelay, new JAWState(AttackDelayEnter,AttackDelayExecute,AttackDelayExit) },

			{ JAWStateMachine.SMStates.ScrabFightWalk, new JAWState(FightWalkEnter,FightWalkExecute,FightWalkExit) }, // FIGHT
			{ JAWStateMachine.SMStates.ScrabFightIdle, new JAWState(FightIdleEnter,FightIdleExecute,FightIdleExit) },
			{ JAWStateMachine.SMStates.ScrabFightCharge, new JAWState(FightChargeEnter,FightChargeExecute,FightChargeExit) },
			{ JAWStateMachine.SMStates.ScrabFightWinner, new JAWState(FightWinnerEnter,FightWinnerExecute,FightWinnerExit) },
			{ JAWStateMachine.SMStates.ScrabFightLoser, new JAWState(FightLoserEnter,FightLoserExecute,FightLoserExit) },
			{ JAWStateMachine.SMStates.ScrabFightMudokonSlaveIdle, new JAWState(FightMudokonSlaveIdleEnter,FightMudokonSlaveIdleExecute,FightMudokonSlaveIdleExit ) },
			{ JAWStateMachine.SMStates.ScrabFightMudokonSlaveRun, new JAWState(FightMudokonSlaveRunEnter,FightMudokonSlaveRunExecute,FightMudokonSlaveRunExit ) },
			{ JAWStateMachine.SMStates.ScrabFightMudokonSlaveWait, new JAWState(FightMudokonSlaveWaitEnter,FightMudokonSlaveWaitExecute,FightMudokonSlaveWaitExit ) },

			{ JAWStateMachine.SMStates.ScrabDanceDance, new JAWState(DanceDanceEnter,DanceDanceExecute,DanceDanceExit) }, // DANCE
			{ JAWStateMachine.SMStates.ScrabDanceMoveToTarget, new JAWState(DanceMoveToTargetEnter,DanceMoveToTargetExecute,DanceMoveToTargetExit) },

			{ JAWStateMachine.SMStates.ScrabChantToHowl, new JAWState(ChantToHowlEnter,ChantToHowlExecute,ChantToHowlExit) }, // CHANT
			{ JAWStateMachine.SMStates.ScrabChantHowlIdle, new JAWState(ChantHowlIdleEnter,ChantHowlIdleExecute,ChantHowlIdleExit) },
			{ JAWStateMachine.SMStates.ScrabChantFromHowl, new JAWState(ChantFromHowlEnter,ChantFromHowlExecute,ChantFromHowlExit) },

			{ JAWStateMachine.SMStates.ScrabWanderIdle, new JAWState(WanderIdleEnter,WanderIdleExecute,WanderIdleExit) }, // WANDER
			{ JAWStateMachine.SMStates.ScrabWanderWalk, new JAWState(WanderWalkEnter,WanderWalkExecute,WanderWalkExit) },

			{ JAWStateMachine.SMStates.ScrabElevatorWaiting, new JAWState(ElevatorWaitingEnter,ElevatorWaitingExecute,ElevatorWaitingExit) },

			{ JAWStateMachine.SMStates.ScrabBrainlessTurn, new JAWState(BrainlessTurnEnter,BrainlessTurnExecute,BrainlessTurnExit) }, // BRAINLESS
			{ JAWStateMachine.SMStates.ScrabBrainlessPierce, new JAWState(BrainlessPierceEnter,BrainlessPierceExecute,BrainlessPierceExit) },
			{ JAWStateMachine.SMStates.ScrabBrainlessSkewer, new JAWState(BrainlessSkewerEnter,BrainlessSkewerExecute,BrainlessSkewerExit) },
			{ JAWStateMachine.SMStates.ScrabBrainlessHop, new JAWState(BrainlessHopEnter,BrainlessHopExecute,BrainlessHopExit) },
			{ JAWStateMachine.SMStates.ScrabBrainlessFall, new JAWState(BrainlessFallEnter,BrainlessFallExecute,BrainlessFallExit) },
			{ JAWStateMachine.SMStates.ScrabBrainlessLand, new JAWState(BrainlessLandEnter,BrainlessLandExecute,BrainlessLandExit) },
			{ JAWStateMachine.SMStates.ScrabBrainlessRoar, new JAWState(BrainlessRoarEnter,BrainlessRoarExecute,BrainlessRoarExit) },
			{ JAWStateMachine.SMStates.ScrabBrainlessBark, new JAWState(BrainlessBarkEnter,BrainlessBarkExecute,BrainlessBarkExit) },
			{ JAWStateMachine.SMStates.ScrabBrainlessRideLift, new JAWState(BrainlessRideLiftEnter,BrainlessRideLiftExecute,BrainlessRideLiftExit) },
			{ JAWStateMachine.SMStates.ScrabBrainlessCentreOnLift, new JAWState(BrainlessCentreOnLiftEnter, BrainlessCentreOnLiftExecute, BrainlessCentreOnLiftExit) },
			{ JAWStateMachine.SMStates.ScrabBrainlessExitLift, new JAWState(BrainlessExitLiftEnter,BrainlessExitLiftExecute,BrainlessExitLiftExit) },
            { JAWStateMachine.SMStates.ScrabBrainlessTurnFast, new JAWState(BrainlessTurnFastEnter, BrainlessTurnFastExecute, BrainlessTurnFastExit) },
            { JAWStateMachine.SMStates.ScrabBrainlessSpinStart, new JAWState(BrainlessSpinStartEnter, BrainlessSpinStartExecute, BrainlessSpinStartExit) },
            { JAWStateMachine.SMStates.ScrabBrainlessSpinStop, new JAWState(BrainlessSpinStopEnter, BrainlessSpinStopExecute, BrainlessSpinStopExit) },
            { JAWStateMachine.SMStates.ScrabBrainlessPostSpin, new JAWState(BrainlessPostSpinEnter, BrainlessPostSpinExecute, BrainlessPostSpinExit) },
        };

        // Initial state selects the first state passed to Init. With an unlisted value, Init is
        // not called at all.
        switch (m_eInitialState)
        {
            case InitialState.Patrol:
                {
                    Init(dicStatesNew, JAWStateMachine.SMStates.ScrabPatrolWalk, Types.Scrab, m_fFightRangeTolerance, true);
                    // Patrol needs its zone located before PatrolWalk runs its leaving-zone
                    // checks.
                    FindPatrolZone();
                }
                break;
            case InitialState.Sentry:
                {
                    Init(dicStatesNew, JAWStateMachine.SMStates.ScrabSentryIdle, Types.Scrab, m_fFightRangeTolerance, true);
                }
                break;
            case InitialState.Elevator:
                {
                    Init(dicStatesNew, JAWStateMachine.SMStates.ScrabElevatorWaiting, Types.Scrab, m_fFightRangeTolerance, true);
                }
                break;
            case InitialState.FightMudokon:
                {
                    Init(dicStatesNew, JAWStateMachine.SMStates.ScrabFightMudokonSlaveIdle, Types.Scrab, m_fFightRangeTolerance, true);
                }
                break;
            default:
                {
                }
                break;
        }
        // Snaps the scrab to the floor before the base start runs.
        Ground();

        base.Start();
    }

    public override void Update()
    {
        // The hearing box is rebuilt every frame unless time slicing is enabled and the relevant
        // off-screen or on-screen flag says to skip this frame.
        bool bHearingResized = true;
        if (!m_bTimeSliceResizeHearingBoundsOffScreenEnable && !m_bTimeSliceResizeHearingBoundsOnScreenEnable)
        {
            ResizeHearingBounds(ref m_cHearingRange, m_vecInitialHearingExtents);
        }
        else if (m_bTimeSliceResizeHearingBoundsOffScreenEnable && !m_bTimeSliceOffscreenFlag)
        {
            ResizeHearingBounds(ref m_cHearingRange, m_vecInitialHearingExtents);
        }
        else if (m_bTimeSliceResizeHearingBoundsOnScreenEnable && !m_bTimeSliceOnScreenNoMovementFlag)
        {
            ResizeHearingBounds(ref m_cHearingRange, m_vecInitialHearingExtents);
        }
        else
        {
            bHearingResized = false;
        }

        if (bHearingResized)
        {
            // A resize recentres the box, so the offset is added back only on frames where a
            // resize happened.
            m_cHearingRange.center += m_vecHearingRangeOffset; // radius from centre of character
        }

        // While chasing Abe, his spline position is copied each frame so the chase can head for
        // where he was last seen.
        if (m_sDisturbedEventData.cTarget != null && m_sDisturbedEventData.cTarget.GetComponent<Abe>() != null)
        {
            Abe cAbe = App.getInstance().m_Abe;
            m_sAbePositionInfo.sPosition = cAbe.SmartSplineController.m_position;
            m_sAbePositionInfo.cBezierSplineGO = cAbe.SmartSplineController.BezierSplineGO;
        }

        // possibly put in state transition
        if (!Dead && !m_bOnGround && m_eState != States.Fall)
        {
            // Any live scrab not on the ground and not already in the Fall state is forced into
            // falling, whatever state it was in.
            SetState(JAWStateMachine.SMStates.ScrabBrainlessFall);
        }

        // Boards the lift the scrab is riding, unless the lift is also Abe's or Abe is dead.
        // m_bUsingLift stops this firing again until ExitElevator clears it.
        if (!m_bUsingLift && RidingElevator() && m_cLiftHitTransform != App.abe.m_cLiftHitTransform && !App.abe.Dead)
        {
            GoToLift();
        }

        if (m_eBrain == ScrabBrain.Attack)
        {
            // Adds this frame's absolute spline movement while attacking. For example, three
            // frames moving 0.2, -0.1 and 0.3 add up to 0.6.
            m_fSpeedOfTheMudancheeTrophyDistanceRun += Mathf.Abs(SmartSplineController.m_fDeltaDistance);
        }
        else
        {
            m_fSpeedOfTheMudancheeTrophyDistanceRun = 0.0f;
        }

        // music checks and posting
        if (App.musicsystem != null)
        {
            // Posts one music event per frame chosen by the brain. A sentry counts only once
            // triggered, and every other brain posts the idle event.
            switch (m_eBrain)
            {
                case ScrabBrain.Fight:
                case ScrabBrain.FightMudokonSlave:
                    {
                        App.musicsystem.PostMusicEvent(MusicSystem.eMusicEvent.CreatureFight, base.transform);
                    }
                    break;
                case ScrabBrain.Attack:
                    {
                        App.musicsystem.PostMusicEvent(MusicSystem.eMusicEvent.CreatureAttack, base.transform);
                    }
                    break;
                case ScrabBrain.Sentry:
                    {
                        if (m_bSentryTriggered)
                        {
                            App.musicsystem.PostMusicEvent(MusicSystem.eMusicEvent.CreatureAttackHit, base.transform);
                        }
                    }
                    break;
                case ScrabBrain.Patrol:
                case ScrabBrain.Wander:	
                case ScrabBrain.Dance:	
                case ScrabBrain.Chant:	
                case ScrabBrain.Elevator:
                    {
                        App.musicsystem.PostMusicEvent(MusicSystem.eMusicEvent.CreatureIdle, base.transform);
                    }
                    break;
            }
        }

        base.Update();

        // Runs after base.Update so that the time-slice flags read at the top of the next frame
        // reflect this frame.
        UpdateScreenBehaviorTimeSlice(Time.deltaTime);
    }

    /// <summary>
    /// Runs the continuation stored in m_eExitState. GoToWander is always called with true here, so
    /// returning to wander after a turn or roar resets the wander centre.
    /// </summary>
    private void ProcessExitState()
    {
        switch (m_eExitState)
        {
            case ExitState.GoToAttack:
                GoToAttack();
                break;
            case ExitState.GoToAttackInit:
                GoToAttackInit();
                break;
            case ExitState.GoToDance:
                GoToDance();
                break;
            case ExitState.GoToWander:
                GoToWander(true);
                break;
            case ExitState.GoToFightScrab:
                GoToFightScrab();
                break;
            case ExitState.GoToFightMudokonSlaveInit:
                GoToFightMudokonSlaveInit();
                break;
            case ExitState.GoToFightMudokonSlave:
                GoToFightMudokonSlave();
                break;
            case ExitState.GoToSentryChase:
                GoToSentryChase();
                break;
            case ExitState.ExitElevator:
                ExitElevator();
                break;
            case ExitState.DoDisturbedPickUpOutcome:
                DoDisturbedByPickUpOutcome();
                break;
            case ExitState.GoToPatrol:
                GoToPatrol();
                break;
            case ExitState.GoToAttackDelay:
                GoToAttackDelay();
                break;
            case ExitState.GoToAttackOnLift:
                GoToAttackOnLift();
                break;
            case ExitState.GoToLift:
                GoToLift();
                break;
            case ExitState.GoToFightScrabCharge:
                GoToFightCharge();
                break;
            case ExitState.GoToPostSpinAttack:
                GoToPostSpinAttack();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Spawns the ragdoll at most once, and only after death. The scrab is deactivated only if the
    /// spawn produced an instance.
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

    private void EnableFightParticles()
    {
        for (int i = 0; i < m_lstFightParticleSystems.Count; ++i)
        {
            m_lstFightParticleSystems[i].Play();
        }
    }

    private void DisableFightParticles()
    {
        for (int i = 0; i < m_lstFightParticleSystems.Count; ++i)
        {
            m_lstFightParticleSystems[i].Stop();
        }
    }

    /// <summary>
    /// Entry point for the Mudokon fight: waits on a timer, then faces, roars and attacks the
    /// Mudokon.
    /// </summary>
    private void ScrabFightMudokonActivate()
    {
        SetState(JAWStateMachine.SMStates.ScrabFightMudokonSlaveWait);
    }

    /// <summary>
    /// On the first trigger, targets Abe and either roars first (difficulty setting) or chases at
    /// once. Afterwards it only keeps the triggered flag set.
    /// </summary>
    private void ScrabSentryGiveChase()
    {
        if (!m_bSentryTriggered)
        {
            m_sDisturbedEventData.cTarget = App.abe.transform;
            m_sDisturbedEventData.eEventEarEvent = EventEar.Event.None;

            if (m_cAttackRoar.GetDifficultyValue())
            {
                // The roar is forced through ReInitStateMachine, and its exit runs GoToSentryChase
                // without reinit once the roar ends.
                ReInitStateMachine(JAWStateMachine.SMStates.ScrabBrainlessRoar);
                m_eExitState = ExitState.GoToSentryChase;
            }
            else
            {
                GoToSentryChase(true);
            }
        }
        m_bSentryTriggered = true;
    }

    /// <summary>
    /// Drops down toward Abe when facing the initial sentry direction. Otherwise it turns fast and
    /// retries itself. bReInit picks ReInitStateMachine over SetState for either state.
    /// </summary>
    private void GoToSentryChase(bool bReInit = false)
    {
        if (FacingInitialDirection())
        {
            m_sDisturbedEventData.cTarget = App.getInstance().m_Abe.transform;
            m_sDisturbedEventData.eEventEarEvent = EventEar.Event.None;
            if (!bReInit)
            {
                SetState(JAWStateMachine.SMStates.ScrabSentryDropDown);
            }
            else
            {
                ReInitStateMachine(JAWStateMachine.SMStates.ScrabSentryDropDown);
            }
        }
        else
        {
            // make sure the states from the Idle are gone
            if (StatesAreQueued)
            {
                // Queued idle states would otherwise run after the turn instead of the chase
                // continuation.
                ClearStateQueue();
            }
            if (!bReInit)
            {
                SetState(JAWStateMachine.SMStates.ScrabBrainlessTurnFast, true);
            }
            else
            {
                ReInitStateMachine(JAWStateMachine.SMStates.ScrabBrainlessTurnFast);
            }
            m_eExitState = ExitState.GoToSentryChase;
        }
    }

    /// <summary>
    /// Walks the patrol if inside the zone or facing it. Otherwise it turns and retries, which then
    /// walks because it now faces the zone.
    /// </summary>
    private void GoToPatrol()
    {
        // if we're inside the patrol area
        if (InsidePatrolZone())
        {
            // just patrol, surely we're facing the direction of the patrol
            SetState(JAWStateMachine.SMStates.ScrabPatrolWalk);
        }
        // if we're outside the patrol area, but facing in the right direction
        else
        {
            if (FacingPatrolZone(m_cPatrolZoneSpline))
            {
                SetState(JAWStateMachine.SMStates.ScrabPatrolWalk);
            }
            // if we're facing the wrong way
            else
            {
                SetState(JAWStateMachine.SMStates.ScrabBrainlessTurn);
                m_eExitState = ExitState.GoToPatrol;
            }
        }
    }

    /// <summary>
    /// Spline distance along the path between this scrab and the disturbed target, compared
    /// strictly against the range. For example, 0.05 apart with the 0.1 dance range is in range.
    /// </summary>
    private bool AttackTargetInRange(Transform cTarget, float fRange)
    {
        float fDistance = Mathf.Abs(SmartSplineController.m_position.DistanceFromStart - m_sDisturbedEventData.cTarget.GetComponent<Character>().SmartSplineController.m_position.DistanceFromStart);
        if (fDistance < fRange)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Records the current state so the chant sequence can return to it when the chanting stops.
    /// </summary>
    private void GoToChant()
    {
        m_ePreStateChangeState = m_eCurrentState;
        SetState(JAWStateMachine.SMStates.ScrabChantToHowl);
    }

    /// <summary>
    /// Starts a scrab fight with the disturbed target. The first call marks this scrab fighting and
    /// calls the same method on the opponent. The opponent marks itself, sees this scrab already
    /// fighting and stops, so each side enters once. Each then faces the other and idles.
    /// </summary>
    private void GoToFightScrab()
    {
        if (!App.abe.Dead)
        {
            // Reports the distance run so far before the brain switches away from Attack, which
            // would reset it next Update.
            App.getInstance().CheckSpeedOfTheMudancheeTrophy(m_fSpeedOfTheMudancheeTrophyDistanceRun);

        }
        m_eBrain = ScrabBrain.Fight;

        if (!m_bFighting)
        {
            m_bFighting = true;

            // Requires the disturbed target to be a Scrab, which DisturbedByScrab or the
            // opponent's own call guarantees.
            Scrab cScrab = m_sDisturbedEventData.cTarget.GetComponent<Scrab>();
            if (!cScrab.m_bFighting)
            {
                cScrab.m_sDisturbedEventData.cTarget = transform;
                cScrab.m_sDisturbedEventData.eEventEarEvent = EventEar.Event.None;
                cScrab.GoToFightScrab();
            }
        }

        if (IsFacing(m_sDisturbedEventData.cTarget))
        {
            SetState(JAWStateMachine.SMStates.ScrabFightIdle);
        }
        else
        {
            SetState(JAWStateMachine.SMStates.ScrabBrainlessTurn);
            m_eExitState = ExitState.GoToFightScrab;
        }
    }

    /// <summary>
    /// Charges until within m_fFightStartRange of the opponent or no longer facing it, then plays
    /// the pre-chosen outcome. For example, 3.0 apart keeps charging, while 0.8 apart resolves to
    /// winner or loser.
    /// </summary>
    private void GoToFightCharge()
    {
        if (
            Mathf.Abs(SmartSplineController.m_position.DistanceFromStart - cScrabToFight.SmartSplineController.m_position.DistanceFromStart) <= m_fFightStartRange
            ||
            !IsFacing(cScrabToFight.transform)
            )
        {
            if (m_bFightWinner)
            {
                SetState(JAWStateMachine.SMStates.ScrabFightWinner);
            }
            else
            {
                SetState(JAWStateMachine.SMStates.ScrabFightLoser);
            }
        }
        else
        {
            SetState(JAWStateMachine.SMStates.ScrabFightCharge);
        }
    }

    /// <summary>
    /// Faces the Mudokon, roaring once facing it, then continues to the attack decision. Until
    /// facing, it turns and retries itself.
    /// </summary>
    private void GoToFightMudokonSlaveInit()
    {
        if (IsFacing(m_sDisturbedEventData.cTarget))
        {
            SetState(JAWStateMachine.SMStates.ScrabBrainlessRoar, true);
            m_eExitState = ExitState.GoToFightMudokonSlave;
        }
        else
        {
            SetState(JAWStateMachine.SMStates.ScrabBrainlessTurn, true);
            m_eExitState = ExitState.GoToFightMudokonSlaveInit;
            return;
        }
    }

    /// <summary>
    /// Same attack ladder as against Abe: skewer within 1.246, pierce when approaching within 4.5
    /// with no edge in the way, otherwise run.
    /// </summary>
    private void GoToFightMudokonSlave()
    {
        float fDistance = Mathf.Abs(SmartSplineController.m_position.DistanceFromStart - m_sDisturbedEventData.cTarget.GetComponent<Character>().SmartSplineController.m_position.DistanceFromStart);
        if (fDistance <= m_fAttackSkewerRange)
        {
            SetState(JAWStateMachine.SMStates.ScrabBrainlessSkewer);
        }
        else
        {
            if (IsApproachingAndWithinRange(m_sDisturbedEventData.cTarget, m_fAttackPierceDisplacement))
            {
                // +1 facing right and -1 facing left, telling the edge check which way to look
                // from the target.
                float fOrientationMultipler = 0.0f;
                if (FacingRight)
                {
                    fOrientationMultipler += 1;
                }
                else
                {
                    fOrientationMultipler -= 1;
                }
                if (!CheckForEdgeFromPlayerController(m_sDisturbedEventData.cTarget.GetComponent<SmartSplineController>(), fOrientationMultipler))
                {
                    SetState(JAWStateMachine.SMStates.ScrabBrainlessPierce);
                }
                else
                {
                    SetState(JAWStateMachine.SMStates.ScrabFightMudokonSlaveRun);
                }
            }
            else
            {
                SetState(JAWStateMachine.SMStates.ScrabFightMudokonSlaveRun);
            }
        }
    }

    /// <summary>
    /// Assumes the disturbed target is a Scrab and returns the spline distance to it.
    /// </summary>
    private float DistanceBetweenFightingScrabs()
    {
        Scrab cScrab = m_sDisturbedEventData.cTarget.GetComponent<Scrab>();
        return Mathf.Abs(SmartSplineController.m_position.DistanceFromStart - cScrab.SmartSplineController.m_position.DistanceFromStart);
    }

    /// <summary>
    /// Resumes wandering. It walks if no wall or edge is ahead, and otherwise turns and re-enters
    /// with the centre reset. When bSetWanderCentre is true, the current spline distance becomes
    /// the new wander centre.
    /// </summary>
    private void GoToWander(bool bSetWanderCentre = false)
    {
        // On this one level, any sighting, sound or chant interrupts the return to wander and
        // leads to chanting or the attack delay instead.
        if (App.getInstance().GetCurrentLevelName() == LevelList.ScriptedEventLevels.Stockyards_s.ToString())
        {
            if (DisturbedByVision() || DisturbedBySound() || App.abe.m_bIsChanting)
            {
                if (DoChantOutcome()) return;

                GoToAttackDelay();
                return;
            }
        }

        if (bSetWanderCentre)
        {
            m_fWanderCentreSplineDistance = SmartSplineController.m_position.DistanceFromStart;
        }
        if (!CheckForWallOrEdge(m_fWanderWallEdgeStopRange, false))
        {
            SetState(JAWStateMachine.SMStates.ScrabWanderWalk);
        }
        else
        {
            // turn, do nothing, turn around
            SetState(JAWStateMachine.SMStates.ScrabBrainlessTurn, true);
            m_eExitState = ExitState.GoToWander;
        }
    }

    /// <summary>
    /// With the roar setting on, faces the target, roars and then attacks, turning fast and
    /// retrying while not facing. With it off, attacks immediately.
    /// </summary>
    private void GoToAttackInit()
    {
        if (m_cAttackRoar.GetDifficultyValue())
        {
            if (IsFacing(m_sDisturbedEventData.cTarget))
            {
                SetState(JAWStateMachine.SMStates.ScrabBrainlessRoar, true);
                m_eExitState = ExitState.GoToAttack;
            }
            else
            {
                SetState(JAWStateMachine.SMStates.ScrabBrainlessTurnFast, true);
                m_eExitState = ExitState.GoToAttackInit;
            }
        }
        else
        {
            GoToAttack();
        }
    }

    /// <summary>
    /// Faces the target, then plays the pawing delay. When its timer expires, AttackDelayExecute
    /// calls GoToAttackInit.
    /// </summary>
    private void GoToAttackDelay()
    {
        if (IsFacing(m_sDisturbedEventData.cTarget))
        {
            SetState(JAWStateMachine.SMStates.ScrabAttackDelay);
            m_eExitState = ExitState.GoToAttackInit;
        }
        else
        {
            SetState(JAWStateMachine.SMStates.ScrabBrainlessTurnFast, true);
            m_eExitState = ExitState.GoToAttackDelay;
        }
    }

    /// <summary>
    /// Used when Abe shares this scrab's lift: turns fast toward him, retrying until facing, then
    /// attacks.
    /// </summary>
    private void GoToAttackOnLift()
    {
        if (!IsFacing(App.abe.transform))
        {
            SetState(JAWStateMachine.SMStates.ScrabBrainlessTurnFast);
            m_eExitState = ExitState.GoToAttackOnLift;
            return;
        }

        GoToAttack();
    }

    /// <summary>
    /// Boards the current lift. It rides once centred and safe to stop, walks to the floor centre
    /// while facing it, and turns otherwise. With no elevator found, it gives up and wanders.
    /// CentreOnLift calls this every frame, so the walk ends as soon as the centred check passes.
    /// </summary>
    private void GoToLift()
    {
        m_bUsingLift = true;
        if (IsCentredOnElevator() && SafeToStopMoving())
        {
            SetState(JAWStateMachine.SMStates.ScrabBrainlessRideLift);
        }
        else
        {

            Elevator cElevator = null;
            if (m_cElevator != null)
            {
                cElevator = m_cElevator.GetComponent<Elevator>();
            }
            else if (m_cLiftHitTransform != null)
            {
                // With no elevator component on the scrab's own reference, the lift is found
                // through the parent of the collider it last hit.
                cElevator = m_cLiftHitTransform.parent.GetComponent<Elevator>();
            }

            if (cElevator != null)
            {
                // The floor centre is taken at the scrab's own height so that only the horizontal
                // direction decides facing.
                if (IsFacing(new Vector3(cElevator.m_cFloorCollider.collider.bounds.center.x, transform.position.y, cElevator.m_cFloorCollider.collider.bounds.center.z)))
                {
                    SetState(JAWStateMachine.SMStates.ScrabBrainlessCentreOnLift);
                }
                else
                {
                    SetState(JAWStateMachine.SMStates.ScrabBrainlessTurn, true);
                    m_eExitState = ExitState.GoToLift;
                }
            }
            else
            {
                m_bUsingLift = false;
                GoToWander();
            }
        }
    }

    /// <summary>
    /// Main attack decision, run whenever a one-shot attack state ends. The target must not be on a
    /// lift unless it shares this one, must not be using transport, and must be on the same layer
    /// and in vision. Then the scrab skewers, pierces, runs or turns. Every other case drops to the
    /// bottom, which chases Abe's last position if he is higher and not on a lift, and otherwise
    /// gives up.
    /// </summary>
    private void GoToAttack()
    {
        if (m_sDisturbedEventData.cTarget != null)
        {
            // True only when both stand on the same lift collider. This lifts the edge
            // restrictions, because the lift floor ends where the edges are.
            bool bOnSameLiftTransform = (m_cLiftHitTransform != null && m_cLiftHitTransform == m_sDisturbedEventData.cTarget.GetComponent<Character>().m_cLiftHitTransform);

            if(!m_sDisturbedEventData.cTarget.GetComponent<Character>().RidingElevator() || bOnSameLiftTransform)
            {
                // if we're too close to the edge to see Abe
                if (!bOnSameLiftTransform && CheckForEdge(m_fChaseEdgeRange, false))
                {
                    // At an edge the scrab hops across if floor is found at the landing point, and
                    // otherwise roars and returns to wander.
                    if (WillMakeJump())
                    {
                        SetState(JAWStateMachine.SMStates.ScrabBrainlessHop, true);
                        m_eExitState = ExitState.GoToAttack;
                    }
                    else
                    {
                        SetState(JAWStateMachine.SMStates.ScrabBrainlessRoar);
                        m_eExitState = ExitState.GoToWander;
                    }
                    return;
                }

                Abe cAbe = m_sDisturbedEventData.cTarget.GetComponent<Abe>();
                // if they're not using transport
                if (!cAbe || !cAbe.m_bUsingTransport)
                {

                    // make sure they're on the same floor & theres no level terrain
                    if (OnSameLayer(m_sDisturbedEventData.cTarget)
                        && TargetInVision(m_sDisturbedEventData.cTarget, m_fVisionRange)
                        )
                    {
                        if (IsFacing(m_sDisturbedEventData.cTarget))
                        {
                            // make sure theyre not behind a wall
                            if (!CheckForWall(m_fWanderWallEdgeStopRange) || !CheckForWall(App.abe.transform))
                            {
                                // if the scrab is on the same spline as Abe & thus can see him, 
                                // & isn't on a ledge preventing movement (e.g. on a ledge facing the same way)
                                if (m_cSmartSplineController.BezierSplineGO == m_sDisturbedEventData.cTarget.GetComponent<Character>().SmartSplineController.BezierSplineGO)
                                {
                                    // distance away from our target
                                    Character cTargetCharacter = m_sDisturbedEventData.cTarget.GetComponent<Character>();
                                    float fDistanceFromTarget = Mathf.Abs(SmartSplineController.m_position.DistanceFromStart - cTargetCharacter.SmartSplineController.m_position.DistanceFromStart);
                                    // A skewer is chosen only when the target is close and not in
                                    // the Movement state. A moving target in range goes on to the
                                    // pierce check instead.
                                    if (fDistanceFromTarget <= m_fAttackSkewerRange && cTargetCharacter.State != Character.States.Movement)
                                    {
                                        SetState(JAWStateMachine.SMStates.ScrabBrainlessSkewer);
                                        return;
                                    }
                                    if (IsApproachingAndWithinRange(m_sDisturbedEventData.cTarget, m_fAttackPierceDisplacement))
                                    {
                                        float fOrientationMultipler = 0.0f;
                                        if (FacingRight)
                                        {
                                            fOrientationMultipler += 1;
                                        }
                                        else
                                        {
                                            fOrientationMultipler -= 1;
                                        }
                                        // A pierce lunges forward, so it needs no edge beyond the
                                        // target, unless both share a lift.
                                        if (!CheckForEdgeFromPlayerController(m_sDisturbedEventData.cTarget.GetComponent<SmartSplineController>(), fOrientationMultipler) || bOnSameLiftTransform)
                                        {
                                            SetState(JAWStateMachine.SMStates.ScrabBrainlessPierce);
                                            return;
                                        }
                                    }
                                }
                                // if we're behind them in the same group, calc the difference
                                else
                                {
                                    Vector3 vecPosition = m_sDisturbedEventData.cTarget.position;
                                    vecPosition.y = transform.position.y;
                                    // On different splines, the horizontal straight-line distance
                                    // (with heights equalised) decides the skewer, using the same
                                    // 1.246 range.
                                    float fDistance = Vector3.Distance(vecPosition, transform.position);
                                    if (fDistance <= m_fAttackSkewerRange)
                                    {
                                        SetState(JAWStateMachine.SMStates.ScrabBrainlessSkewer);
                                        return;
                                    }
                                }
                                // run up to the player
                                SetState(JAWStateMachine.SMStates.ScrabAttackRun);
                                return;
                            }
                        }
                        else
                        {
                            SetState(JAWStateMachine.SMStates.ScrabBrainlessTurn, true);
                            m_eExitState = ExitState.GoToAttack;
                            return;
                        }
                    }
                }
            }
        }

        // if Abe's ridin' an elevator or can't be reached
        if (App.abe.transform.position.y > transform.position.y && m_sDisturbedEventData.cTarget != null && m_sDisturbedEventData.cTarget.GetComponent<Character>() != null && 
            !m_sDisturbedEventData.cTarget.GetComponent<Character>().RidingElevator())
        {
            // run to the elevator then wander
            ReInitStateMachine(JAWStateMachine.SMStates.ScrabAttackRunToLastAbePosition);
        }
        else
        {
            LostAbe();
        }
    }

    /// <summary>
    /// Forgets the target, roars and then wanders. The trophy check runs only while Abe is alive.
    /// </summary>
    private void LostAbe()
    {
        m_sDisturbedEventData.cTarget = null;
        m_sDisturbedEventData.eEventEarEvent = EventEar.Event.None;
        SetState(JAWStateMachine.SMStates.ScrabBrainlessRoar, true);
        m_eExitState = ExitState.GoToWander;
        // ensures that the music doesnt trigger right before the player dies
        if (!App.abe.Dead)
        {
            App.getInstance().CheckSpeedOfTheMudancheeTrophy(m_fSpeedOfTheMudancheeTrophyDistanceRun);
        }
    }

    /// <summary>
    /// Plays the impact sound and sends the shared damage message. Against Abe, the amount is
    /// normal when he would survive the hit and the maximum otherwise. Other targets get whatever
    /// amount the message last held.
    /// </summary>
    public void Kill(Transform cKillTarget)
    {
        AkSoundEngine.PostEvent("Play_scrab_kick_impact", gameObject);
        if (cKillTarget.GetComponent<Abe>() != null)
        {
            if (App.abe.WillSurviveHit(transform))
            {
                m_cScrabDamageMessage.DamageAmount = m_cDamagePerHit.GetDifficultyValue();
            }
            else
            {
                m_cScrabDamageMessage.DamageAmount = m_cDamagePerHitMax.GetDifficultyValue();
            }
        }

        Messenger.SendMessage(m_cScrabDamageMessage, cKillTarget);
    }

    /// <summary>
    /// Damages Abe with the knockback amount, makes him the target, and forces the spin sequence
    /// (spin, stop, pause, roar, then attack or dance).
    /// </summary>
    public void KnockedAbeBack()
    {
        m_cScrabDamageMessage.DamageAmount = m_cKnockbackDamage.GetDifficultyValue();
        Messenger.SendMessage(m_cScrabDamageMessage, App.abe.transform);

        m_sDisturbedEventData.cTarget = App.abe.transform;
        m_sDisturbedEventData.eEventEarEvent = EventEar.Event.None;
        ReInitStateMachine(JAWStateMachine.SMStates.ScrabBrainlessSpinStart);
    }

    /// <summary>
    /// Moves into dance range of the target and dances. If the target is on another spline or a
    /// wall or edge blocks the way, the scrab roars and retries, so it keeps roaring until a path
    /// opens. Fight particles are stopped on each call.
    /// </summary>
    private void GoToDance()
    {
        DisableFightParticles();

        // if we're on the same path as Abe & there's no walls in the way
        if (SmartSplineController.BezierSplineGO == m_sDisturbedEventData.cTarget.GetComponent<Character>().SmartSplineController.BezierSplineGO && !CheckForWallOrEdge(m_fWanderWallEdgeStopRange, false))
        {
            // if we're in the right bearing & starting facing the target
            if (AttackTargetInRange(m_sDisturbedEventData.cTarget, m_fDanceRange))
            {
                SetState(JAWStateMachine.SMStates.ScrabDanceDance);
            }
            else
            {
                // if we're facing the player, run to the bearing
                if (IsFacing(m_sDisturbedEventData.cTarget))
                {
                    SetState(JAWStateMachine.SMStates.ScrabDanceMoveToTarget);
                }
                // if we're not facing the player, turn around
                else
                {
                    SetState(JAWStateMachine.SMStates.ScrabBrainlessTurn, true);
                    m_eExitState = ExitState.GoToDance;
                }
            }
        }
        // if Abe snook off & left us out in the cold, roar
        else
        {
            SetState(JAWStateMachine.SMStates.ScrabBrainlessRoar, true);
            m_eExitState = ExitState.GoToDance;
        }
    }

    private void GoToPostFightMudokon()
    {
        SetState(JAWStateMachine.SMStates.ScrabBrainlessRoar, true);
        m_eExitState = ExitState.GoToWander;
    }

    /// <summary>
    /// Targets Abe when he is in vision range and not riding an elevator.
    /// </summary>
    private bool DisturbedByVision()
    {
        Transform cAbce = App.getInstance().m_Abe.transform;
        if (
            !App.abe.RidingElevator() &&
            TargetInVision(cAbce, m_fVisionRange)
            )
        {
            m_sDisturbedEventData.cTarget = cAbce;
            m_sDisturbedEventData.eEventEarEvent = EventEar.Event.None;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Reports a noise from a pick-up inside the hearing box. The out value is the first pick-up
    /// sender found inside the box, or null when there is none.
    /// </summary>
    private bool DisturbedByPickUp(out Transform cPickUpTransform)
    {
        EventEar cEventEar = EventEar.GetInstance();
        if (cEventEar.CheckEvent(EventEar.Event.Noise))
        {
            List<Transform> lstSenders = cEventEar.GetEventSenders(EventEar.Event.Noise);
            for (int i = 0; i < lstSenders.Count; ++i)
            {
                Transform cSender = lstSenders[i];
                if (cSender.GetComponent<PickUp>() != null)
                {
                    cPickUpTransform = cSender;
                    if (m_cHearingRange.Contains(cSender.position))
                    {
                        return true;
                    }
                }
            }
        }

        cPickUpTransform = null;
        return false;
    }

    /// <summary>
    /// True when there is a target on the same floor that is not hanging.
    /// </summary>
    private bool AbeOnSameFloor()
    {
        if (m_sDisturbedEventData.cTarget != null)
        {
            return TargetOnSameFloor(m_sDisturbedEventData.cTarget.GetComponent<Character>()) && !(m_sDisturbedEventData.cTarget.GetComponent<Character>().State == Character.States.Hang);
        }
        return false;
    }

    /// <summary>
    /// Reacts to a pick-up noise. With Abe on the same floor, it goes straight to the attack delay.
    /// Otherwise it barks, turning first to face a stored pick-up. Only Patrol and Wander set a
    /// continuation, so other brains keep whatever exit was already stored.
    /// </summary>
    private void DoDisturbedByPickUpOutcome(Transform cPickUpTransform = null)
    {
        if (cPickUpTransform != null)
        {
            m_cDisturbedByPickUp = cPickUpTransform;
        }

        if (AbeOnSameFloor())
        {
            m_sDisturbedEventData.cTarget = App.abe.transform;
            m_sDisturbedEventData.eEventEarEvent = EventEar.Event.None;
            GoToAttackDelay();
            return;
        }

        if (m_cDisturbedByPickUp == null)
        {
            SetState(JAWStateMachine.SMStates.ScrabBrainlessBark);
            switch (m_eBrain)
            {
                case ScrabBrain.Patrol:
                    {
                        m_eExitState = ExitState.GoToPatrol;
                    }
                    break;
                case ScrabBrain.Wander:
                    {
                        m_eExitState = ExitState.GoToWander;
                    }
                    break;
            }
        }
        else
        {
            if (!IsFacing(m_cDisturbedByPickUp))
            {
                SetState(JAWStateMachine.SMStates.ScrabBrainlessTurn, true);
                m_eExitState = ExitState.DoDisturbedPickUpOutcome;
            }
            else
            {
                SetState(JAWStateMachine.SMStates.ScrabBrainlessBark);
                switch (m_eBrain)
                {
                    case ScrabBrain.Patrol:
                        {
                            m_eExitState = ExitState.GoToPatrol;
                        }
                        break;
                    case ScrabBrain.Wander:
                        {
                            m_eExitState = ExitState.GoToWander;
                        }
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Checked only while on screen. Abe chanting wins first and targets him regardless of floor.
    /// Otherwise, with Abe on the same floor, suspicious noise, then noise, then speaking are tried
    /// in that order, and the first one heard sets the target.
    /// </summary>
    private bool DisturbedBySound()
    {
        if (IsCharacterControllerOnScreen)
        {
            Abe cAbe = App.getInstance().m_Abe;

            Vector3 vecScrabPosition = transform.position;
            // Move the hearing bounds up to the middle of the Scrab (assuming transform.position is at foot/floor level)
            vecScrabPosition.y += m_cCharacterController.height * 0.5f;

            // Go for most significant Event first
            if (EventEar.GetInstance().CheckEvent(EventEar.Event.AbeChanting))
            {
                // Focus exclusively on location of Abe
                {
                    m_sDisturbedEventData.cTarget = cAbe.transform;
                    m_sDisturbedEventData.eEventEarEvent = EventEar.Event.AbeChanting;
                    return true;
                }
            }

            // if abe's in close proximity (on the same floor)
            if (TargetOnSameFloor(App.abe))
            {
                DisturbedEventData cHeard = new DisturbedEventData();
                cHeard = EventHeard(EventEar.Event.SuspiciousNoise);
                if (cHeard.cTarget != null)
                {
                    m_sDisturbedEventData = cHeard;
                    return true;
                }

                cHeard = EventHeard(EventEar.Event.Noise);
                if (cHeard.cTarget != null)
                {
                    m_sDisturbedEventData = cHeard;
                    return true;
                }

                cHeard = EventHeard(EventEar.Event.Speaking);
                if (cHeard.cTarget != null)
                {
                    m_sDisturbedEventData = cHeard;
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Returns data with a null target unless Abe himself is among the senders of this event, on
    /// the same floor and with no wall between.
    /// </summary>
    private DisturbedEventData EventHeard(EventEar.Event eEventEarEvent)
    {
        DisturbedEventData sDisturbedEventData;
        sDisturbedEventData = new DisturbedEventData();

        EventEar cEventEar = EventEar.GetInstance();
        Abe cAbe = App.getInstance().m_Abe;
        if (cEventEar.CheckEvent(eEventEarEvent))
        {
            List<Transform> lstSenders = cEventEar.GetEventSenders(eEventEarEvent);
            for (int i = 0; i < lstSenders.Count; ++i)
            {
                Transform cSender = lstSenders[i];
                if (cSender == cAbe.transform && OnSameFloor(cAbe.transform) && !CheckForWall(cAbe.transform))
                {
                    sDisturbedEventData.cTarget = cAbe.transform;
                    sDisturbedEventData.eEventEarEvent = eEventEarEvent;
                }
            }
        }
        return sDisturbedEventData;
    }

    // store the pickUp to jump to that later
    public void HitByPickUp()
    {
        m_bHitByPickUp = true;
    }

    /// <summary>
    /// Consumes the hit flag once. With Abe on the same floor it attacks after the delay, and
    /// otherwise it roars (back to patrol for a patrolling scrab). True tells the caller to stop
    /// its own checks this frame.
    /// </summary>
    private bool CheckForHitByPickUp()
    {
        if (m_bHitByPickUp)
        {
            m_bHitByPickUp = false;
            if (AbeOnSameFloor())
            {
                m_sDisturbedEventData.cTarget = App.abe.transform;
                m_sDisturbedEventData.eEventEarEvent = EventEar.Event.None;
                GoToAttackDelay();
            }
            else
            {
                ReInitStateMachine(JAWStateMachine.SMStates.ScrabBrainlessRoar);
                switch (m_eBrain)
                {
                    case ScrabBrain.Patrol: m_eExitState = ExitState.GoToPatrol; break;
                    default: break;
                }
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Casts down, one controller height long, from the intended landing point and then from one
    /// radius further. It returns false only if both miss floor. For example, desired 4.0 and
    /// radius 0.5 with only the second ray hitting gives an actual jump of 4.5, which the hop
    /// scales by 4.5/4.0 = 1.125.
    /// </summary>
    private bool WillMakeJump()
    {
        Vector3 vecPosition = GetJumpPosition(m_fDesiredJumpDisplacement, 0.0f);
        float fForceTargetHeight = m_cCharacterController.height;
        if (!Physics.Raycast(vecPosition, -Vector3.up, fForceTargetHeight, PhysicsMasks.FloorLayerMask))
        {
            vecPosition = GetJumpPosition(m_fDesiredJumpDisplacement, m_cCharacterController.radius);
            if (!Physics.Raycast(vecPosition, -Vector3.up, fForceTargetHeight, PhysicsMasks.FloorLayerMask))
            {
                m_fActualJumpDisplacement = m_fDesiredJumpDisplacement;
                return false;
            }
            else
            {
                m_fActualJumpDisplacement = m_fDesiredJumpDisplacement + m_cCharacterController.radius;
            }
        }
        else
        {
            m_fActualJumpDisplacement = m_fDesiredJumpDisplacement;
        }
        return true;
    }

    /// <summary>
    /// Returns true for the first other scrab found alive, not waiting on a lift, on the same
    /// spline, within m_fFightRange, with no wall or edge between, and makes it the target. It runs
    /// only when fighting is allowed and the scrab is on screen.
    /// </summary>
    private bool DisturbedByScrab()
    {
        if (m_bCanFight)
        {
            if (IsCharacterControllerOnScreen)
            {
                List<Transform> lstScrabs = ScriptedObject.FindScriptedObjectsOfType(typeof(Scrab));
                for (int i = 0; i < lstScrabs.Count; ++i)
                {
                    Transform cScrabTransform = lstScrabs[i];
                    if (cScrabTransform != transform)
                    {
                        Scrab cScrab = cScrabTransform.GetComponent<Scrab>();
                        if (!cScrab.Dead && !cScrab.m_bWaitingOnLift && SmartSplineController.BezierSplineGO == cScrab.SmartSplineController.BezierSplineGO)
                        {
                            float fDistance = Mathf.Abs(SmartSplineController.m_position.DistanceFromStart - cScrab.SmartSplineController.m_position.DistanceFromStart);
                            if (fDistance <= m_fFightRange && !CheckForWall(cScrabTransform) && !CheckForEdgeBetweenPlayerControllers(cScrab.SmartSplineController))
                            {
                                m_sDisturbedEventData.cTarget = cScrab.transform;
                                m_sDisturbedEventData.eEventEarEvent = EventEar.Event.None;

                                return true;
                            }
                        }
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Resets every real flag parameter to false so that an earlier request cannot fire after a
    /// newer one.
    /// </summary>
    private void ClearAnimatorFlags()
    {
        for (int i = 0; i < m_astrAnimatorFlags.Length; ++i)
        {
            m_cAnimator.SetBool(m_astrAnimatorFlags[i], false);
        }
    }

    /// <summary>
    /// Clears all flags, then raises the requested one. None leaves all flags cleared.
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
    /// Death planes mark the scrab to deactivate off screen, and falling meat ragdolls it at once.
    /// Other damage types are ignored.
    /// </summary>
    public void TakeDamageInterface(TakeDamageMessage cTakeDamageMessage)
    {
        switch (cTakeDamageMessage.Type)
        {
            case TakeDamageMessage.Types.DeathPlane:
                {
                    m_bDeactivateWhenOffScreen = true;
                    m_bDiedFromDeathPlane = true;
                }
                break;
            case TakeDamageMessage.Types.FallingMeat:
                {
                    ToRagdoll();
                }
                break;
            default:
                {
                }
                break;
        }
    }

    #region Save & Restore

    /// <summary>
    /// Captures the scrab's fields into a new ScrabObjectState each call, then lets the base class
    /// add its part. References to transforms are stored as save-system ids.
    /// </summary>
    public override bool StoreState()
    {
        ObjectState = new ScrabObjectState();
        ScrabObjectState cState = ObjectState as ScrabObjectState;

        cState.m_savedBrain = m_eBrain;
        cState.m_savedExitState = m_eExitState;
        cState.m_savedFollowTimerState = Savable.SaveTimerState(m_cFollowTimer);
        cState.m_savedFollowPauseTimerState = Savable.SaveTimerState(m_cFollowPauseTimer);
        cState.m_savedFollowDanceTimerState = Savable.SaveTimerState(m_cFollowDanceTimer);
        cState.m_savedHowlTimerState = Savable.SaveTimerState(m_cHowlTimer);
        cState.m_savedPreStateChangeState = m_ePreStateChangeState;
        cState.m_savedFighting = m_bFighting;
        cState.m_savedFightWinner = m_bFightWinner;
        cState.m_savedSentryTimerState = Savable.SaveTimerState(m_cSentryTimer);
        cState.m_savedWaitTimerState = Savable.SaveTimerState(m_cWaitTimer);
        cState.m_savedHearingRangeState = Savable.SaveBoundsState(m_cHearingRange);
        cState.m_savedRoarCooldownTimerState = Savable.SaveTimerState(m_cRoarCooldownTimer);
        cState.m_savedFightInPosition = m_bFightInPosition;
        cState.m_savedAbePositionInfoState = Savable.SaveCharacterPositionInfoState(m_sAbePositionInfo);
        cState.m_savedSentryTriggered = m_bSentryTriggered;
        cState.m_savedWanderCentreSplineDistance = m_fWanderCentreSplineDistance;
        cState.m_savedDisturbedEventDataState = Savable.SaveScrabDisturbedEventDataState(m_sDisturbedEventData);
        cState.m_savedWaitingOnLift = m_bWaitingOnLift;
        cState.m_fSavedActualJumpDisplacement = m_fActualJumpDisplacement;
        cState.m_nSavedElevatorsExited = m_nElevatorsExited;
        cState.m_bSavedEating = m_bEating;
        cState.m_cSavedSpinTimer = Savable.SaveTimerState(m_cSpinTimer);
        cState.m_cSavedPostSpinTimer = Savable.SaveTimerState(m_cPostSpinTimer);
        cState.m_nSavedDisturbedByPickUp = Savable.GetTransformReference(m_cDisturbedByPickUp);
        cState.m_bSavedExitLiftAndDrop = m_bExitLiftAndDrop;
        cState.m_nSavedLiftStationDepartedFrom = m_nLiftStationDepartedFrom;
        // One entry per trail particle system, in list order. Restore relies on the same order and
        // count.
        for (int i = 0; i < m_lstFightParticleSystems.Count; ++i)
        {
            cState.m_lstSavedFightParticles.Add(new ParticleSystemState(m_lstFightParticleSystems[i]));
        }
        cState.m_bSavedUsingLift = m_bUsingLift;

        Transform cScrabToFightTransform = null;
        if (cScrabToFight != null)
        {
            cScrabToFightTransform = cScrabToFight.transform;
        }
        cState.m_nSavedScrabToFight = Savable.GetTransformReference(cScrabToFightTransform);

        base.StoreState();
        return true;
    }

    /// <summary>
    /// Unless forced, a scrab that resets on level load and was saved alive keeps its fresh state.
    /// Otherwise the base is restored first, then every field saved above.
    /// </summary>
    public override void RestoreState(bool bForceRestore = false)
    {
        ScrabObjectState cState = ObjectState as ScrabObjectState;
        if (!bForceRestore && WillResetOnLevelLoad() && cState.m_savedHealth > 0)
        {
            return;
        }

        base.RestoreState(true);

        m_eBrain = cState.m_savedBrain;
        m_eExitState = cState.m_savedExitState;
        Savable.RestoreTimerState(cState.m_savedFollowTimerState, ref m_cFollowTimer);
        Savable.RestoreTimerState(cState.m_savedFollowPauseTimerState, ref m_cFollowPauseTimer);
        Savable.RestoreTimerState(cState.m_savedFollowDanceTimerState, ref m_cFollowDanceTimer);
        Savable.RestoreTimerState(cState.m_savedHowlTimerState, ref m_cHowlTimer);
        m_ePreStateChangeState = cState.m_savedPreStateChangeState;
        m_bFighting = cState.m_savedFighting;
        m_bFightWinner = cState.m_savedFightWinner;
        Savable.RestoreTimerState(cState.m_savedSentryTimerState, ref m_cSentryTimer);
        Savable.RestoreTimerState(cState.m_savedWaitTimerState, ref m_cWaitTimer);
        Savable.RestoreBoundsState(cState.m_savedHearingRangeState, ref m_cHearingRange);
        Savable.RestoreTimerState(cState.m_savedRoarCooldownTimerState, ref m_cRoarCooldownTimer);
        m_bFightInPosition = cState.m_savedFightInPosition;
        Savable.RestoreCharacterPositionInfoState(cState.m_savedAbePositionInfoState, ref m_sAbePositionInfo);
        m_bSentryTriggered = cState.m_savedSentryTriggered;
        m_fWanderCentreSplineDistance = cState.m_savedWanderCentreSplineDistance;
        Savable.RestoreScrabDisturbedEventDataState(cState.m_savedDisturbedEventDataState, ref m_sDisturbedEventData);
        m_bWaitingOnLift = cState.m_savedWaitingOnLift;
        m_fActualJumpDisplacement = cState.m_fSavedActualJumpDisplacement;
        m_nElevatorsExited = cState.m_nSavedElevatorsExited;
        m_bEating = cState.m_bSavedEating;
        Savable.RestoreTimerState(cState.m_cSavedSpinTimer, ref m_cSpinTimer);
        Savable.RestoreTimerState(cState.m_cSavedPostSpinTimer, ref m_cPostSpinTimer);
        m_cDisturbedByPickUp = Savable.GetTransform(cState.m_nSavedDisturbedByPickUp);
        m_bExitLiftAndDrop = cState.m_bSavedExitLiftAndDrop;
        m_nLiftStationDepartedFrom = cState.m_nSavedLiftStationDepartedFrom;
        // Pairs saved entries with the live systems by index, so the saved list must not be longer
        // than the list built in Start.
        for (int i = 0; i < cState.m_lstSavedFightParticles.Count; ++i)
        {
            ParticleSystem cParticleSystem = m_lstFightParticleSystems[i];
            Savable.RestoreParticleSystemState(cState.m_lstSavedFightParticles[i], ref cParticleSystem);
        }
        m_bUsingLift = cState.m_bSavedUsingLift;

        // A missing id restores no opponent, leaving cScrabToFight null.
        Transform cScrabToFightTransform = Savable.GetTransform(cState.m_nSavedScrabToFight);
        if (cScrabToFightTransform != null)
        {
            cScrabToFight = cScrabToFightTransform.GetComponent<Scrab>();
        }
        else
        {
            cScrabToFight = null;
        }
    }

    public override bool UpdateState()
    {
        return StoreState();
    }

    #endregion

    #region State Enter, Execute & Exit Methods

    /// <summary>
    /// Paws and growls for a difficulty-dependent time. The timer is stopped before the restart so
    /// a re-entry begins a full delay.
    /// </summary>
    private void AttackDelayEnter()
    {
        m_eBrain = ScrabBrain.Attack;
        m_eState = States.Idle;
        SetAnimatorFlag(AnimatorFlag.tCharge);

        m_cDelayTimer.Stop();
        m_cDelayTimer.Start(m_cAttackDelay.GetDifficultyValue());

        AkSoundEngine.PostEvent("Play_scrab_pawing_growl", gameObject);
    }

    private void AttackDelayExecute()
    {
        if (m_cDelayTimer.State == Timer.TimerState.Expired)
        {
            GoToAttackInit();
        }
    }

    private void AttackDelayExit()
    {
    }


    private void AttackRunEnter()
    {
        m_eBrain = ScrabBrain.Attack;
        m_eState = States.Run;
        fSpeedAnimator = m_fSpeedRun;
        SetAnimatorFlag(AnimatorFlag.tMovement);
    }

    /// <summary>
    /// While running at the target, a nearby scrab starts a fight and a chant makes the scrab howl.
    /// Otherwise GoToAttack re-decides every frame, which is what switches the run into a skewer or
    /// pierce once in range.
    /// </summary>
    private void AttackRunExecute()
    {
        if (DisturbedByScrab())
        {
            GoToFightScrab();
        }
        else
        {
            if (DisturbedBySound() && m_sDisturbedEventData.eEventEarEvent == EventEar.Event.AbeChanting)
            {
                GoToChant();
            }
            else
            {
                GoToAttack();
            }
        }
    }

    /// <summary>
    /// Sentry version of the attack test: in vision, on the same spline, and either within skewer
    /// range or approaching within 2.25 with no edge beyond the target.
    /// </summary>
    private bool CanAttack()
    {
        if (TargetInVision(m_sDisturbedEventData.cTarget, m_fVisionRange))
        {
            // if the scrab is on the same spline as Abe & thus can see him, 
            // & isn't on a ledge preventing movement (e.g. on a ledge facing the same way)
            if (SmartSplineController.BezierSplineGO == m_sDisturbedEventData.cTarget.GetComponent<Character>().SmartSplineController.BezierSplineGO)
            {
                // distance away from our target
                Character cTargetCharacter = m_sDisturbedEventData.cTarget.GetComponent<Character>();
                float fDistanceFromTarget = Mathf.Abs(SmartSplineController.m_position.DistanceFromStart - cTargetCharacter.SmartSplineController.m_position.DistanceFromStart);
                if (fDistanceFromTarget <= m_fAttackSkewerRange)
                {
                    return true;
                }
                else
                {
                    // if we're running up to the player
                    if (IsApproachingAndWithinRange(m_sDisturbedEventData.cTarget, 2.25f))
                    {
                        // if we're not on a ledge
                        float fOrientationMultipler = 0.0f;
                        if (FacingRight)
                        {
                            fOrientationMultipler += 1;
                        }
                        else
                        {
                            fOrientationMultipler -= 1;
                        }

                        if (!CheckForEdgeFromPlayerController(m_sDisturbedEventData.cTarget.GetComponent<SmartSplineController>(), fOrientationMultipler))
                        {
                            return true;
                        }
                    }
                }
            }
        }
        return false;
    }

    private void AttackRunExit()
    {
    }

    /// <summary>
    /// Runs toward Abe's recorded position. The target is cleared, so Update stops refreshing that
    /// position and the destination stays fixed unless a sense check sets Abe as the target again.
    /// </summary>
    private void AttackRunToLastAbePositionEnter()
    {
        m_eBrain = ScrabBrain.Attack;
        m_eState = States.Movement;
        SetAnimatorFlag(AnimatorFlag.tMovement);
        fSpeedAnimator = m_fSpeedRun;
        m_sDisturbedEventData.cTarget = null;
        m_sDisturbedEventData.eEventEarEvent = EventEar.Event.None;
    }

    /// <summary>
    /// Interrupts on a scrab, sighting or chant. It gives up once past the recorded position, at an
    /// edge with that position within the chase edge range, or at a wall. At any other edge it hops
    /// and resumes the attack.
    /// </summary>
    private void AttackRunToLastAbePositionExecute()
    {
        if (DisturbedByScrab())
        {
            GoToFightScrab();
            return;
        }
        if (DisturbedByVision() )
        {
            GoToAttack();
            return;
        }
        if (DisturbedBySound() && m_sDisturbedEventData.eEventEarEvent == EventEar.Event.AbeChanting)
        {
            GoToChant();
            return;
        }

        // if we went to far
        if (FacingRight)
        {
            // Overshoot test in the facing direction. For example, facing right at 12.0 with Abe
            // recorded at 11.5 means he was passed.
            if (SmartSplineController.m_position.DistanceFromStart >= m_sAbePositionInfo.sPosition.DistanceFromStart)
            {
                LostAbe();
                return;
            }
        }
        else
        {
            if (SmartSplineController.m_position.DistanceFromStart <= m_sAbePositionInfo.sPosition.DistanceFromStart)
            {
                LostAbe();
                return;
            }
        }

        if (CheckForEdge(m_fChaseEdgeRange, false))
        {
            if (FacingRight)
            {
                // For example, facing right at 20 with Abe recorded at 20.5 and an edge range of
                // 1: 20.5 is at most 21, so he is taken to be at the edge and the chase stops.
                if (m_sAbePositionInfo.sPosition.DistanceFromStart <= SmartSplineController.m_position.DistanceFromStart + m_fChaseEdgeRange)
                {
                    LostAbe();
                    return;
                }
            }
            else
            {
                if (m_sAbePositionInfo.sPosition.DistanceFromStart >= SmartSplineController.m_position.DistanceFromStart - m_fChaseEdgeRange)
                {
                    LostAbe();
                    return;
                }
            }
            SetState(JAWStateMachine.SMStates.ScrabBrainlessHop);
            m_eExitState = ExitState.GoToAttack;
            return;
        }

        // make sure we're not in front of an obstruction
        if (CheckForWall(m_fWanderWallEdgeStopRange, 1, false))
        {
            LostAbe();
        }
    }

    private void AttackRunToLastAbePositionExit()
    {
    }


    /// <summary>
    /// One-shot bark. It finishes when the animator is back in idle and not blending.
    /// </summary>
    private void BrainlessBarkEnter()
    {
        m_eState = States.Bark;
        SetAnimatorFlag(AnimatorFlag.tBark);
    }

    private void BrainlessBarkExecute()
    {
        // Queued states take priority over the stored exit continuation, here and in the other
        // one-shot handlers.
        if (m_cCurrentStateInfo.nameHash == m_nIdleState && !m_cAnimator.IsInTransition(0))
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

    /// <summary>
    /// Walks toward the lift centre. Each frame GoToLift decides whether to keep walking, turn or
    /// ride.
    /// </summary>
    private void BrainlessCentreOnLiftEnter()
    {
        m_eState = States.Movement;
        SetAnimatorFlag(AnimatorFlag.tMovement);
        fSpeedAnimator = m_fSpeedWalk;
    }

    private void BrainlessCentreOnLiftExecute()
    {
        GoToLift();
    }

    private void BrainlessCentreOnLiftExit()
    {
    }


    /// <summary>
    /// While true, CheckForElevator never stops a wander at an elevator. BrainlessExitLiftEnter
    /// clears it after a real lift trip.
    /// </summary>
    private bool m_bWanderOverElevator = true;
    /// <summary>
    /// Counts the exit only when the lift left its boarding station. For an elevator-start scrab,
    /// the first counted exit leaves wandering over elevators allowed, and later ones disallow it.
    /// </summary>
    private void BrainlessExitLiftEnter()
    {
        m_eState = States.Movement;
        SetAnimatorFlag(AnimatorFlag.tMovement);
        fSpeedAnimator = m_fSpeedWalk;

        LiftController cLift = m_cElevator.GetComponent<LiftController>();
        if (cLift.m_nLastStation != m_nLiftStationDepartedFrom)
        {

            if (m_eInitialState == InitialState.Elevator)
            {
                // if the initial state was an elevator we're expecting to stop over the elevator, make exceptions for multiple elevators
                if (m_nElevatorsExited > 0)
                {
                    m_bWanderOverElevator = false;
                }
            }
            else
            {
                m_bWanderOverElevator = false;
            }
            ++m_nElevatorsExited;
        }
    }

    /// <summary>
    /// Without drop mode, or before any counted exit, the scrab walks off until it no longer has an
    /// elevator and then fights or wanders. In drop mode it switches to falling once the fall
    /// animation starts.
    /// </summary>
    private void BrainlessExitLiftExecute()
    {
        if (!m_bExitLiftAndDrop || (m_bExitLiftAndDrop && m_nElevatorsExited == 0))
        {
            if (m_cElevator == null)
            {
                if (DisturbedByScrab())
                {
                    GoToFightScrab();
                }
                else
                {
                    GoToWander(true);
                }
            }
        }
        else if (m_cCurrentStateInfo.nameHash == m_nFallState || m_cNextStateInfo.nameHash == m_nFallState)
        {
            SetState(JAWStateMachine.SMStates.ScrabBrainlessFall);
        }
    }

    private void BrainlessExitLiftExit()
    {
    }

    /// <summary>
    /// Root-motion deltas are switched off while falling so the fall velocity alone moves the
    /// scrab. Exit switches them back on.
    /// </summary>
    private void BrainlessFallEnter()
    {
        m_eState = States.Fall;
        Animator.CrossFade(m_nFallState, 0.05f, 0, 0.0f);

        m_vecFallForwardVelocity = FallVelocity;
        ApplyAnimatorDelta = false;
    }

    /// <summary>
    /// Touching ground hands over to landing.
    /// </summary>
    private void BrainlessFallExecute()
    {
        if (m_bOnGround)
        {
            SetState(JAWStateMachine.SMStates.ScrabBrainlessLand);
        }
    }

    private void BrainlessFallExit()
    {
        ApplyAnimatorDelta = true;
    }


    /// <summary>
    /// Hop: gravity is off and the scrab can kill. Root motion is scaled so the animated 4.0 jump
    /// covers the measured distance, and spline bound searching is suspended. Exit restores all
    /// four.
    /// </summary>
    private void BrainlessHopEnter()
    {
        m_eState = States.Hop;
        SetAnimatorFlag(AnimatorFlag.tHop);

        GravityEnabled = false;
        CanKill = true;
        m_bJAWTMActive = true;
        m_fJAWTMScale = m_fActualJumpDisplacement / m_fAnimatedJumpDisplacement;

        SmartSplineController.m_bAutomaticBoundSearchEnabled = false;
    }

    /// <summary>
    /// The hop ends once the animator is back in Movement and not blending.
    /// </summary>
    private void BrainlessHopExecute()
    {
        if (m_cCurrentStateInfo.nameHash == m_nMovementState && !m_cAnimator.IsInTransition(0))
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

    private void BrainlessHopExit()
    {
        GravityEnabled = true;
        CanKill = false;
        m_bJAWTMActive = false;

        SmartSplineController.m_bAutomaticBoundSearchEnabled = true;
    }


    private void BrainlessLandEnter()
    {
        m_eState = States.Land;
        Animator.CrossFade(m_nLandState, 0.05f, 0, 0.0f);
    }

    /// <summary>
    /// A dead Abe makes the landed scrab go and dance over him. Otherwise, once the land animation
    /// ends, sentries attack and every other brain wanders.
    /// </summary>
    private void BrainlessLandExecute()
    {
        if (App.getInstance().m_Abe.Dead)
        {
            m_sDisturbedEventData.cTarget = App.getInstance().m_Abe.transform;
            m_sDisturbedEventData.eEventEarEvent = EventEar.Event.None;
            GoToDance();
            return;
        }
        // if we're on a sentry mission from a sentry spawn point
        if (m_cCurrentStateInfo.nameHash != m_nLandState && !m_cAnimator.IsInTransition(0))
        {
            if (m_eBrain == ScrabBrain.Sentry)
            {
                GoToAttack();
            }
            else
            {
                GoToWander(true);
            }
        }
    }

    private void BrainlessLandExit()
    {
    }


    /// <summary>
    /// Pierce lunge. The scrab can kill for the whole state, and exit clears that.
    /// </summary>
    private void BrainlessPierceEnter()
    {
        m_eState = States.Pierce;
        SetAnimatorFlag(AnimatorFlag.tPierce);
        CanKill = true;
    }

    /// <summary>
    /// An edge during the lunge turns it into a hop or a roar. Otherwise, once the trigger is
    /// consumed and the animator is back in Movement, it continues through the queue or by the
    /// target's state: post-Mudokon roar or dance if dead, attack if alive.
    /// </summary>
    private void BrainlessPierceExecute()
    {
        // if we're running to the edge
        if (CheckForEdge(m_fChaseEdgeRange, false))
        {
            if (WillMakeJump())
            {
                SetState(JAWStateMachine.SMStates.ScrabBrainlessHop, true);
                m_eExitState = ExitState.GoToAttack;
            }
            else
            {
                SetState(JAWStateMachine.SMStates.ScrabBrainlessRoar, true);
                m_eExitState = ExitState.GoToWander;
            }
        }
        else
        {
        if (!m_cAnimator.GetBool(m_animatorFlagHashes[(int)AnimatorFlag.tPierce]) &&
            m_cCurrentStateInfo.nameHash == m_nMovementState
            && !Animator.IsInTransition(0))
        {
            if (StatesAreQueued)
            {
                NextState();
            }
            else
            {
                // if the target is dead
                if (m_sDisturbedEventData.cTarget.GetComponent<Character>().Dead)
                {
                    if (m_bFightingMudokon)
                    {
                        GoToPostFightMudokon();
                    }
                    else
                    {
                        GoToDance();
                    }
                }
                else
                {
                    GoToAttack();
                }
            }
        }
        }
    }

    private void BrainlessPierceExit()
    {
        CanKill = false;
    }

    /// <summary>
    /// Pause after the spin stops before the roar.
    /// </summary>
    public float m_fPostSpinDuration;
    private Timer m_cPostSpinTimer;
    /// <summary>
    /// Last part of the knockback spin: waits m_fPostSpinDuration, then roars and continues to
    /// GoToPostSpinAttack.
    /// </summary>
    private void BrainlessPostSpinEnter()
    {
        m_eState = States.Spin;

        // pause for a bit after the final spin anim
        m_cPostSpinTimer.Stop();
        m_cPostSpinTimer.Start(m_fPostSpinDuration);
    }

    private void BrainlessPostSpinExecute()
    {
        if (m_cPostSpinTimer.State == Timer.TimerState.Expired)
        {
            SetState(JAWStateMachine.SMStates.ScrabBrainlessRoar, true);
            m_eExitState = ExitState.GoToPostSpinAttack;
        }
    }

    /// <summary>
    /// Requires a target, which KnockedAbeBack sets to Abe. Dances if he is dead and attacks
    /// otherwise.
    /// </summary>
    private void GoToPostSpinAttack()
    {
        if (m_sDisturbedEventData.cTarget.GetComponent<Character>().Dead)
        {
            GoToDance();
        }
        else
        {
            GoToAttack();
        }
    }

    private void BrainlessPostSpinExit()
    {

    }

    /// <summary>
    /// Idles on the lift, positioned off the spline so it moves with the platform. The boarding
    /// station is recorded for the exit comparison.
    /// </summary>
    private void BrainlessRideLiftEnter()
    {
        m_eState = States.Lift;
        ClearAnimatorFlags();
        Animator.CrossFade(m_nIdleState, 0.05f, 0, 0.0f);
        SmartSplineController.PositioningOffSpline = true;

        if (m_cElevator != null)
        {
            m_nLiftStationDepartedFrom = m_cElevator.GetComponent<LiftController>().m_nLastStation;
        }
    }

    /// <summary>
    /// Leaves only when the lift is in a station and stopped, clearing the waiting flag that
    /// shielded it from fights.
    /// </summary>
    private void BrainlessRideLiftExecute()
    {
        // just in case we're on a lift that our controller can't be found on
        if (m_cElevator == null)
        {
            return;
        }

        LiftController cLiftController = m_cElevator.GetComponent<LiftController>();
        if (cLiftController.InStation && !cLiftController.Moving)
        {
            if (m_bWaitingOnLift)
            {
                m_bWaitingOnLift = false;
            }
            ExitElevator();
        }
    }

    /// <summary>
    /// Turns when facing against the required exit direction or when a wall is within 3.0, then
    /// retries. Otherwise it walks off. None imposes no direction.
    /// </summary>
    private void ExitElevator()
    {
        m_bUsingLift = false;
        if ((m_eExitElevatorDirection == ExitElevatorDirection.Left && FacingRight) ||
            (m_eExitElevatorDirection == ExitElevatorDirection.Right && !FacingRight))
        {
            SetState(JAWStateMachine.SMStates.ScrabBrainlessTurn);
            m_eExitState = ExitState.ExitElevator;
        }
        else
        {
            if (CheckForWall(3.0f))
            {
                SetState(JAWStateMachine.SMStates.ScrabBrainlessTurn);
                m_eExitState = ExitState.ExitElevator;
            }
            else
            {
                SetState(JAWStateMachine.SMStates.ScrabBrainlessExitLift);
            }
        }
    }

    private void BrainlessRideLiftExit()
    {
        SmartSplineController.PositioningOffSpline = false;
    }


    /// <summary>
    /// One-shot roar used before attacks, after losing the target, and around fights.
    /// </summary>
    private void BrainlessRoarEnter()
    {
        m_eState = States.Roar;
        SetAnimatorFlag(AnimatorFlag.tRoar);
    }

    private void BrainlessRoarExecute()
    {
        // Done when the trigger has been consumed, the animator has left the roar state and is not
        // blending.
        if (!m_cAnimator.GetBool(m_animatorFlagHashes[(int)AnimatorFlag.tRoar]) && m_cCurrentStateInfo.nameHash != m_nRoarState && !m_cAnimator.IsInTransition(0))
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

    private void BrainlessRoarExit()
    {
    }


    /// <summary>
    /// Skewer strike. The scrab can kill only from 40% through the skewer animation, and exit
    /// clears that.
    /// </summary>
    private void BrainlessSkewerEnter()
    {
        m_eState = States.Skewer;
        SetAnimatorFlag(AnimatorFlag.tSkewer);
    }

    private void BrainlessSkewerExecute()
    {
        if (m_cAnimator.IsInTransition(0))
        {
            return;
        }
        if (m_cCurrentStateInfo.nameHash == m_nAttackSkewerState && m_cCurrentStateInfo.normalizedTime >= 0.4f)
        {
            if (!CanKill)
            {
                CanKill = true;
            }
        }
        else if (m_cCurrentStateInfo.nameHash == m_nIdleState)
        {
            // Back in idle means the strike is over. The next step is a queued state, a dance if
            // the target died, or another attack decision.
            if (StatesAreQueued)
            {
                NextState();
            }
            else
            {
                if (m_sDisturbedEventData.cTarget.GetComponent<Character>().Dead) // if the target is dead
                {
                    GoToDance();
                }
                else
                {
                    GoToAttack();
                }
            }
        }
    }

    private void BrainlessSkewerExit()
    {
        CanKill = false;
    }

    /// <summary>
    /// Starts the knockback spin: plays the spin animation and the trail particles and times the
    /// spin with m_fSpinDuration.
    /// </summary>
    private void BrainlessSpinStartEnter()
    {
        m_eState = States.Spin;
        Animator.CrossFade(m_nSpinState, m_fFightRangeTolerance, 0, 0.0f);

        m_cSpinTimer.Stop();
        m_cSpinTimer.Start(m_fSpinDuration);

        EnableFightParticles();

        AkSoundEngine.PostEvent("Play_scrab_pirouette", gameObject);

    }

    public float m_fSpinDuration;
    private Timer m_cSpinTimer;
    private void BrainlessSpinStartExecute()
    {
        if (m_cAnimator.IsInTransition(0))
        {
            return;
        }

        // Stops spinning when the timer expires, once no blend is in progress.
        if (m_cSpinTimer.State == Timer.TimerState.Expired)
        {
            SetState(JAWStateMachine.SMStates.ScrabBrainlessSpinStop);
        }
    }

    private void BrainlessSpinStartExit()
    {
        DisableFightParticles();
    }

    /// <summary>
    /// Blends back to idle over 0.25 and stops the trail. Reaching idle moves on to the post-spin
    /// pause.
    /// </summary>
    private void BrainlessSpinStopEnter()
    {
        m_eState = States.Spin;
        Animator.CrossFade(m_nIdleState, 0.25f, 0, 0.0f);

        DisableFightParticles();
    }

    private void BrainlessSpinStopExecute()
    {
        if (m_cCurrentStateInfo.nameHash == m_nIdleState && !m_cAnimator.IsInTransition(0))
        {
            SetState(JAWStateMachine.SMStates.ScrabBrainlessPostSpin);
        }
    }

    private void BrainlessSpinStopExit()
    {

    }

    /// <summary>
    /// Normal turn. The spline controller rotates off the spline while it plays, and exit restores
    /// that.
    /// </summary>
    private void BrainlessTurnEnter()
    {
        m_eState = States.Turn;
        SmartSplineController.m_bRotatingOffSpline = true;
        SetAnimatorFlag(AnimatorFlag.tTurn);
    }

    private void BrainlessTurnExecute()
    {
        if (m_cCurrentStateInfo.nameHash == m_nIdleState && !m_cAnimator.IsInTransition(0))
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
        SmartSplineController.m_bRotatingOffSpline = false;
    }

    /// <summary>
    /// Faster turn used before attacks and sentry chases, with the same off-spline rotation.
    /// </summary>
    private void BrainlessTurnFastEnter()
    {
        m_eState = States.Turn;
        SmartSplineController.m_bRotatingOffSpline = true;
        SetAnimatorFlag(AnimatorFlag.tTurnFast);
    }

    private void BrainlessTurnFastExecute()
    {
        if (m_cCurrentStateInfo.nameHash == m_nIdleState && !m_cAnimator.IsInTransition(0))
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

    private void BrainlessTurnFastExit()
    {
        SmartSplineController.m_bRotatingOffSpline = false;
    }


    /// <summary>
    /// Ends the howl. If chanting has stopped, it returns to the state recorded by GoToChant, and
    /// otherwise it howls again.
    /// </summary>
    private void ChantFromHowlEnter()
    {
        m_eBrain = ScrabBrain.Chant;
        m_eState = States.Howl;
        SetAnimatorFlag(AnimatorFlag.tHowlStop);
    }

    private void ChantFromHowlExecute()
    {
        if (m_cCurrentStateInfo.nameHash == m_nIdleState && !m_cAnimator.IsInTransition(0))
        {
            if (!EventEar.GetInstance().CheckEvent(EventEar.Event.AbeChanting) && !App.abe.m_bIsChanting)
            {
                SetState(m_ePreStateChangeState);
            }
            else
            {
                SetState(JAWStateMachine.SMStates.ScrabChantToHowl);
            }
        }
    }

    private void ChantFromHowlExit()
    {
    }


    /// <summary>
    /// Holds the howl for a random time. Because &amp;&amp; binds tighter than ||, it leaves when
    /// the timer expires or when both chant signals stop.
    /// </summary>
    private void ChantHowlIdleEnter()
    {
        m_eBrain = ScrabBrain.Chant;
        m_eState = States.Howl;
        SetAnimatorFlag(AnimatorFlag.None);

        m_cHowlTimer.Stop();
        m_cHowlTimer.Start(UnityEngine.Random.Range(m_fChantHowlMin, m_fChantHowlMax));
    }

    private void ChantHowlIdleExecute()
    {
        if (m_cHowlTimer.State == Timer.TimerState.Expired || !EventEar.GetInstance().CheckEvent(EventEar.Event.AbeChanting) && !App.abe.m_bIsChanting)
        {
            SetState(JAWStateMachine.SMStates.ScrabChantFromHowl);
        }
    }

    private void ChantHowlIdleExit()
    {
    }


    /// <summary>
    /// Starts the howl and waits for the animator to reach the howl idle state.
    /// </summary>
    private void ChantToHowlEnter()
    {
        m_eBrain = ScrabBrain.Chant;
        m_eState = States.Howl;
        SetAnimatorFlag(AnimatorFlag.tHowlStart);
    }

    private void ChantToHowlExecute()
    {
        if (m_cCurrentStateInfo.nameHash == m_nHowlIdleState && !m_cAnimator.IsInTransition(0))
        {
            SetState(JAWStateMachine.SMStates.ScrabChantHowlIdle);
        }
    }

    private void ChantToHowlExit()
    {
    }


    /// <summary>
    /// Set once the scrab starts eating. It keeps the dance-end check from firing again and is
    /// saved with the state.
    /// </summary>
    private bool m_bEating;
    private void DanceDanceEnter()
    {
        m_eBrain = ScrabBrain.Dance;
        m_eState = States.Dance;
        SetAnimatorFlag(AnimatorFlag.tDance);
    }

    /// <summary>
    /// normalizedTime counts loops, so 3.0 means the dance has played three times. Then the scrab
    /// wanders off if Abe lives, and otherwise starts eating.
    /// </summary>
    private void DanceDanceExecute()
    {
        // if the dance if over
        if (!m_bEating && m_cCurrentStateInfo.nameHash == m_nDanceState && m_cCurrentStateInfo.normalizedTime >= 3.0f)
        {
            // if Abe's not dead then bugger off
            if (!App.getInstance().m_Abe.Dead)
            {
                GoToWander(true);
            }
            else
            {
                // start eating
                m_bEating = true;
                SetAnimatorFlag(AnimatorFlag.tEat);
            }
        }
    }

    private void DanceDanceExit()
    {
    }


    private void DanceMoveToTargetEnter()
    {
        m_eBrain = ScrabBrain.Dance;
        m_eState = States.Movement;
        fSpeedAnimator = m_fSpeedWalk;
        SetAnimatorFlag(AnimatorFlag.tMovement);
    }

    /// <summary>
    /// Walks toward the target until within dance range, or until a wall or edge stops it, and then
    /// re-decides through GoToDance.
    /// </summary>
    private void DanceMoveToTargetExecute()
    {
        if (!CheckForWallOrEdge(m_fWanderWallEdgeStopRange, false))
        {
            if (AttackTargetInRange(m_sDisturbedEventData.cTarget, m_fDanceRange))
            {
                GoToDance();
            }
        }
        else
        {
            GoToDance();
        }
    }

    private void DanceMoveToTargetExit()
    {
    }


    /// <summary>
    /// Start state for an elevator scrab. The waiting flag hides it from scrab fights until the
    /// lift reaches a station.
    /// </summary>
    private void ElevatorWaitingEnter()
    {
        m_eBrain = ScrabBrain.Elevator;
        m_eState = States.Idle;
        SetAnimatorFlag(AnimatorFlag.tIdle);

        m_bWaitingOnLift = true;
    }

    /// <summary>
    /// Rides once the lift leaves its station. While still in the station, attacks if Abe steps
    /// onto the same elevator.
    /// </summary>
    private void ElevatorWaitingExecute()
    {
        if (m_cElevator != null && !m_cElevator.GetComponent<LiftController>().InStation)
        {
            SetState(JAWStateMachine.SMStates.ScrabBrainlessRideLift);
        }
        else
        {
            if (App.abe.ElevatorTransform == ElevatorTransform)
            {
                GoToAttackOnLift();
            }
        }
    }

    private void ElevatorWaitingExit()
    {
    }


    private void FightChargeEnter()
    {
        m_eBrain = ScrabBrain.Fight;
        m_eState = States.Movement;
        SetAnimatorFlag(AnimatorFlag.tMovement);
        fSpeedAnimator = m_fSpeedRun;
    }

    /// <summary>
    /// GoToFightCharge re-checks distance and facing every frame, so the charge ends in the winner
    /// or loser state.
    /// </summary>
    private void FightChargeExecute()
    {
        GoToFightCharge();
    }

    private void FightChargeExit()
    {
    }


    /// <summary>
    /// Marks this scrab ready. The opponent's FightIdleExecute reads the mark.
    /// </summary>
    private void FightIdleEnter()
    {
        m_eBrain = ScrabBrain.Fight;
        m_eState = States.Idle;
        SetAnimatorFlag(AnimatorFlag.tIdle);

        m_bFightInPosition = true;
    }

    /// <summary>
    /// When the opponent is ready, this scrab becomes the winner. Both are linked, and both roar
    /// before charging. The opponent is forced into its roar with ReInitStateMachine and told it
    /// loses.
    /// </summary>
    private void FightIdleExecute()
    {
        if (m_sDisturbedEventData.cTarget.GetComponent<Scrab>().m_bFightInPosition)
        {
            m_bFightWinner = true;
            SetState(JAWStateMachine.SMStates.ScrabBrainlessRoar, true);
            m_eExitState = ExitState.GoToFightScrabCharge;
            cScrabToFight = m_sDisturbedEventData.cTarget.GetComponent<Scrab>();
            cScrabToFight.cScrabToFight = this;
            cScrabToFight.m_bFightWinner = false;
            cScrabToFight.ReInitStateMachine(JAWStateMachine.SMStates.ScrabBrainlessRoar);
            cScrabToFight.m_eExitState = ExitState.GoToFightScrabCharge;
        }
    }

    private void FightIdleExit()
    {
    }


    /// <summary>
    /// The loser is set to zero health and positioned off the spline. It becomes a ragdoll when its
    /// loser animation settles.
    /// </summary>
    private void FightLoserEnter()
    {
        m_eBrain = ScrabBrain.Fight;
        m_eState = States.FightLoser;
        SetAnimatorFlag(AnimatorFlag.tLoser);

        m_nHealth = 0;
        SmartSplineController.PositioningOffSpline = true;
    }

    private void FightLoserExecute()
    {
        // Sticks to the winner's position every frame until the ragdoll takes over.
        transform.position = m_sDisturbedEventData.cTarget.position;
        if (m_cCurrentStateInfo.nameHash == m_nFightLoserIdleState)
        {
            ToRagdoll();
        }
    }

    private void FightLoserExit()
    {
        SmartSplineController.PositioningOffSpline = false;
        m_bFighting = false;
    }


    private void FightWalkEnter()
    {
        m_eBrain = ScrabBrain.Fight;
        m_eState = States.Movement;
        SetAnimatorFlag(AnimatorFlag.tMovement);
        fSpeedAnimator = m_fSpeedWalk;
    }

    /// <summary>
    /// Walks until at least m_fFightRange minus the 0.1 tolerance from the opponent, or until a
    /// wall or edge, and then faces and idles. For example, with a range of 8.0, 7.95 apart ends
    /// the walk.
    /// </summary>
    private void FightWalkExecute()
    {
        if (m_cAnimator.IsInTransition(0))
        {
            return;
        }
        float fDistance = DistanceBetweenFightingScrabs();
        if (!CheckForWallOrEdge(m_fWanderWallEdgeStopRange, false))
        {
            if (fDistance >= m_fFightRange - m_fFightRangeTolerance)
            {
                GoToFightScrab();
            }
        }
        else
        {
            GoToFightScrab();
        }
    }

    private void FightWalkExit()
    {
    }

    /// <summary>
    /// Winner plays its victory with the trail on, then roars and wanders. Exit stops the trail and
    /// ends the fight.
    /// </summary>
    private void FightWinnerEnter()
    {
        m_eBrain = ScrabBrain.Fight;
        m_eState = States.FightWinner;
        SetAnimatorFlag(AnimatorFlag.tWinner);

        EnableFightParticles();
    }

    private void FightWinnerExecute()
    {
        if (!Animator.GetBool(m_animatorFlagHashes[(int)AnimatorFlag.tWinner]) &&
            m_cCurrentStateInfo.nameHash == m_nIdleState
            && !m_cAnimator.IsInTransition(0))
        {
            SetState(JAWStateMachine.SMStates.ScrabBrainlessRoar, true);
            m_eExitState = ExitState.GoToWander;
        }
    }

    private void FightWinnerExit()
    {
        DisableFightParticles();
        m_bFighting = false;
    }

    /// <summary>
    /// Parked start for the Mudokon fight. It targets m_cFightMudokon and waits for
    /// ScrabFightMudokonActivate, and its execute does nothing.
    /// </summary>
    private void FightMudokonSlaveIdleEnter()
    {
        m_eBrain = ScrabBrain.FightMudokonSlave;
        m_eState = States.Idle;
        SetAnimatorFlag(AnimatorFlag.None);

        if (m_cCurrentStateInfo.nameHash != m_nIdleState)
        {
            // Starts the idle at a random point when entering from another animation.
            CrossfadeToState2RandomTime(m_nIdleState);
        }
        m_sDisturbedEventData.cTarget = m_cFightMudokon;
        m_sDisturbedEventData.eEventEarEvent = EventEar.Event.None;
    }

    private void FightMudokonSlaveIdleExecute()
    {

    }

    private void FightMudokonSlaveIdleExit()
    {

    }

    private void FightMudokonSlaveRunEnter()
    {
        m_eBrain = ScrabBrain.FightMudokonSlave;
        m_eState = States.Movement;
        fSpeedAnimator = m_fSpeedRun;
        SetAnimatorFlag(AnimatorFlag.tMovement);
    }

    /// <summary>
    /// Gives up and wanders if the Mudokon is no longer active in gameplay. Otherwise it re-enters
    /// the attack ladder once approaching within 4.5 with no edge beyond the target.
    /// </summary>
    private void FightMudokonSlaveRunExecute()
    {
        // if the mudokon got snooked off
        if (!m_cFightMudokon.GetComponent<MudokonSlave>().IsActiveInGameplay())
        {
            GoToWander(true);
        }
        else
        {
            if (IsApproachingAndWithinRange(m_sDisturbedEventData.cTarget, m_fAttackPierceDisplacement))
            {
                // if we're not on a ledge
                float fOrientationMultipler = 0.0f;
                if (FacingRight)
                {
                    fOrientationMultipler += 1;
                }
                else
                {
                    fOrientationMultipler -= 1;
                }

                if (!CheckForEdgeFromPlayerController(m_sDisturbedEventData.cTarget.GetComponent<SmartSplineController>(), fOrientationMultipler))
                {
                    GoToFightMudokonSlave();
                }
            }
        }
    }

    private void FightMudokonSlaveRunExit()
    {
    }

    public float m_fFightMudokonWaitDuration = 1.0f;
    private Timer m_cFightMudokonWaitTimer;
    /// <summary>
    /// Pauses m_fFightMudokonWaitDuration before facing the Mudokon. It also marks the fight so
    /// that a finished pierce ends with a roar instead of a dance.
    /// </summary>
    private void FightMudokonSlaveWaitEnter()
    {
        m_eState = States.Idle;
        SetAnimatorFlag(AnimatorFlag.tIdle);

        m_cFightMudokonWaitTimer.Start(m_fFightMudokonWaitDuration);

        m_bFightingMudokon = true;
    }

    private void FightMudokonSlaveWaitExecute()
    {
        if (m_cFightMudokonWaitTimer.State == Timer.TimerState.Expired)
        {
            GoToFightMudokonSlaveInit();
        }
    }

    private void FightMudokonSlaveWaitExit()
    {
    }


    /// <summary>
    /// Idles for a random time, picking the range by facing direction, before patrolling on.
    /// </summary>
    private void PatrolIdleEnter()
    {
        m_eBrain = ScrabBrain.Patrol;
        m_eState = States.Idle;
        Animator.CrossFade(m_nIdleState, m_fFightRangeTolerance, 0, 0.0f);

        m_cWaitTimer.Stop();
        if (FacingRight)
        {
            m_cWaitTimer.Start(UnityEngine.Random.Range(m_fPatrolWaitLeftMin, m_fPatrolWaitLeftMax));
        }
        else
        {
            m_cWaitTimer.Start(UnityEngine.Random.Range(m_fPatrolWaitRightMin, m_fPatrolWaitRightMax));
        }
    }

    /// <summary>
    /// Howls if the current disturbance was a chant or Abe is chanting. True tells the caller not
    /// to attack.
    /// </summary>
    private bool DoChantOutcome()
    {
        if (m_sDisturbedEventData.eEventEarEvent == EventEar.Event.AbeChanting || App.abe.m_bIsChanting)
        {
            GoToChant();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Checks run in a fixed priority each frame, and the first to fire wins: another scrab,
    /// pick-up noise, a pick-up hit, sighting, sound or chant, then the end of the pause.
    /// </summary>
    private void PatrolIdleExecute()
    {
        if (m_cAnimator.IsInTransition(0))
        {
            return;
        }

        // sees any Scrabs nearby
        if (DisturbedByScrab())
        {
            GoToFightScrab();
        }
        else
        {
            Transform cPickUpTransform;
            if (DisturbedByPickUp(out cPickUpTransform))
            {
                DoDisturbedByPickUpOutcome(cPickUpTransform);
            }
            else
            {
                if (CheckForHitByPickUp()) return;

                if (DisturbedByVision() || DisturbedBySound() || App.abe.m_bIsChanting)
                {
                    if (DoChantOutcome()) return;

                    GoToAttackDelay();
                    return;
                }

                if (m_cWaitTimer.State == Timer.TimerState.Expired)
                {
                    GoToPatrol();
                    return;
                }
            }
        }

    }

    private void PatrolIdleExit()
    {
    }


    /// <summary>
    /// Walks the patrol at walk speed.
    /// </summary>
    private void PatrolWalkEnter()
    {
        m_eBrain = ScrabBrain.Patrol;
        m_eState = States.Walk;
        fSpeedAnimator = m_fSpeedWalk;
        SetAnimatorFlag(AnimatorFlag.tMovement);
    }

    /// <summary>
    /// Same priority as the idle. After those checks, leaving the zone or meeting an edge turns the
    /// scrab and queues the patrol idle to run after the turn.
    /// </summary>
    private void PatrolWalkExecute()
    {
        if (m_cAnimator.IsInTransition(0))
        {
            return;
        }

        // see if we see a scrab
        if (DisturbedByScrab())
        {
            GoToFightScrab();
        }
        // if we can't see a scrab
        else
        {
            // stop patrolling & hunt Abe down when we hear a pick up event
            Transform cPickUpTransform;
            if (DisturbedByPickUp(out cPickUpTransform))
            {
                DoDisturbedByPickUpOutcome(cPickUpTransform);
            }
            else
            {
                if (CheckForHitByPickUp()) return;

                if (DisturbedByVision() || DisturbedBySound() || App.abe.m_bIsChanting)
                {
                    if (DoChantOutcome()) return;

                    GoToAttackDelay();
                    return;
                }

                if (LeavingPatrolZone() || CheckForEdge(m_fChaseEdgeRange, false))
                {
                    SetState(JAWStateMachine.SMStates.ScrabBrainlessTurn);
                    EnqueueState(JAWStateMachine.SMStates.ScrabPatrolIdle);
                    return;
                }
            }
        }
    }

    private void PatrolWalkExit()
    {

    }

    /// <summary>
    /// Runs forward off the sentry perch.
    /// </summary>
    private void SentryDropDownEnter()
    {
        m_eBrain = ScrabBrain.Sentry;
        m_eState = States.Movement;
        fSpeedAnimator = m_fSpeedRun;
        SetAnimatorFlag(AnimatorFlag.tMovement);
    }

    /// <summary>
    /// Re-chases if turned away from the initial direction, and attacks once CanAttack passes.
    /// Otherwise it switches to the fall state when the fall animation starts.
    /// </summary>
    private void SentryDropDownExecute()
    {
        if (!FacingInitialDirection())
        {
            GoToSentryChase();
        }
        else
        {
            if (CanAttack())
            {
                GoToAttack();
            }
            else
            {
                if (m_cNextStateInfo.nameHash == m_nFallState || m_cCurrentStateInfo.nameHash == m_nFallState)
                {
                    SetState(JAWStateMachine.SMStates.ScrabBrainlessFall);
                }
            }
        }
    }

    private void SentryDropDownExit()
    {
        // Sets the starting fall speed, because leaving this state usually means falling from the
        // perch.
        m_fInitialVelocity = InitialFallVelocity;
    }


    /// <summary>
    /// Waits a random time between the sentry bounds before playing a random idle.
    /// </summary>
    private void SentryIdleEnter()
    {
        m_eBrain = ScrabBrain.Sentry;
        m_eState = States.Idle;
        SetAnimatorFlag(AnimatorFlag.tIdle);

        m_cSentryTimer.Stop();
        m_cSentryTimer.Start(UnityEngine.Random.Range(m_fSentryIdleMinWait, m_fSentryIdleMaxWait));
    }

    // the sentry goes after players that it see, including Abe (which triggers the boolean)
    private void SentryIdleExecute()
    {
        // if it sees & is on the same spline as Abe
        Abe cAbe = App.getInstance().m_Abe;
        // All five checks must pass: same layer, same floor, same spline, within vision range by
        // straight-line distance, and no wall or edge between.
        if (OnSameLayer(cAbe.transform) && OnSameFloor(cAbe.transform) &&
            SmartSplineController.BezierSplineGO == cAbe.SmartSplineController.BezierSplineGO &&
            Vector3.Distance(transform.position, cAbe.transform.position) <= m_fVisionRange &&
            !CheckForWall(cAbe.transform) &&
            !CheckForEdgeBetweenPlayerControllers(cAbe.SmartSplineController)
            )
        {
            // go get abe
            ScrabSentryGiveChase();
        }

        // The random roar, bark or turn runs next, and the queued SentryIdle restarts the wait
        // after it.
        if (m_cSentryTimer.State == Timer.TimerState.Expired)
        {
            SetState(m_cSentryRandomiser.Randomise());
            EnqueueState(JAWStateMachine.SMStates.ScrabSentryIdle);
        }
    }

    private void SentryIdleExit()
    {
    }

    /// <summary>
    /// Pause between wander walks. The timer range is chosen by facing direction, as in patrol.
    /// </summary>
    private void WanderIdleEnter()
    {
        m_eBrain = ScrabBrain.Wander;
        m_eState = States.Idle;
        SetAnimatorFlag(AnimatorFlag.tIdle);

        m_cWaitTimer.Stop();
        if (FacingRight)
        {
            m_cWaitTimer.Start(UnityEngine.Random.Range(m_fWanderWaitLeftMin, m_fWanderWaitLeftMax));
        }
        else
        {
            m_cWaitTimer.Start(UnityEngine.Random.Range(m_fWanderWaitRightMin, m_fWanderWaitRightMax));
        }
    }

    /// <summary>
    /// Same priority of checks as the patrol idle, ending with a walk when the pause expires.
    /// </summary>
    private void WanderIdleExecute()
    {
        if (m_cAnimator.IsInTransition(0))
        {
            return;
        }

        // see if we see a scrab
        if (DisturbedByScrab())
        {
            GoToFightScrab();
        }
        // if we can't see a scrab
        else
        {
            // stop patrolling & hunt Abe down when we hear a pick up event
            Transform cPickUpTransform;
            if (DisturbedByPickUp(out cPickUpTransform))
            {
                DoDisturbedByPickUpOutcome(cPickUpTransform);
            }
            else
            {
                if (CheckForHitByPickUp()) return;

                if (DisturbedByVision() || DisturbedBySound() || App.abe.m_bIsChanting)
                {
                    if (DoChantOutcome()) return;

                    GoToAttackDelay();
                    return;
                }

                if (m_cWaitTimer.State == Timer.TimerState.Expired)
                {
                    GoToWander();
                }
            }
        }

    }

    private void WanderIdleExit()
    {
    }

    /// <summary>
    /// Wanders at walk speed.
    /// </summary>
    private void WanderWalkEnter()
    {
        m_eBrain = ScrabBrain.Wander;
        m_eState = States.Walk;
        fSpeedAnimator = m_fSpeedWalk;
        SetAnimatorFlag(AnimatorFlag.tMovement);
    }

    /// <summary>
    /// After the disturbance checks, a wall or edge, an elevator ahead or leaving the wander range
    /// turns the scrab and queues the wander idle.
    /// </summary>
    private void WanderWalkExecute()
    {
        if (m_cAnimator.IsInTransition(0))
        {
            return;
        }

        // see if we see a scrab
        if (DisturbedByScrab())
        {
            GoToFightScrab();
        }
        // if we can't see a scrab
        else
        {
            // stop patrolling & hunt Abe down when we hear a pick up event
            Transform cPickUpTransform;
            if (DisturbedByPickUp(out cPickUpTransform))
            {
                DoDisturbedByPickUpOutcome(cPickUpTransform);
            }
            else
            {
                if (CheckForHitByPickUp()) return;

                if (DisturbedByVision() || DisturbedBySound() || App.abe.m_bIsChanting)
                {
                    if (DoChantOutcome()) return;

                    GoToAttackDelay();
                    return;
                }

                if (CheckForWallOrEdge(m_fWanderWallEdgeStopRange, false) || CheckForElevator() || WanderingOutOfRange())
                {
                    SetState(JAWStateMachine.SMStates.ScrabBrainlessTurn);
                    EnqueueState(JAWStateMachine.SMStates.ScrabWanderIdle);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Reports an elevator marker on the same spline, ahead, within 3.0 spline units. The check
    /// applies only once wandering over elevators is disallowed and the scrab is not already on
    /// one.
    /// </summary>
    private bool CheckForElevator()
    {
        if (!m_bWanderOverElevator)
        {
            if (m_cElevator != null)
            {
                return false;
            }

            for (int i = 0; i < Elevator.m_lstElevators.Count; ++i)
            {
                BezierSplineGOController cElevator = Elevator.m_lstElevators[i].m_cCharacterSplineMarker;

                if (cElevator != null && cElevator.BezierSplineGO == SmartSplineController.BezierSplineGO && IsFacing(cElevator.Position) && Mathf.Abs(cElevator.m_position.DistanceFromStart - SmartSplineController.m_position.DistanceFromStart) <= 3.0f)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Tests the centre plus or minus range in the facing direction. For example, with a centre of
    /// 10 and a range of 5, facing right at 15 is out of range.
    /// </summary>
    private bool WanderingOutOfRange()
    {
        if (FacingRight)
        {
            if (SmartSplineController.m_position.DistanceFromStart >= m_fWanderCentreSplineDistance + m_fWanderRange)
            {
                return true;
            }
        }
        else
        {
            if (SmartSplineController.m_position.DistanceFromStart <= m_fWanderCentreSplineDistance - m_fWanderRange)
            {
                return true;
            }
        }
        return false;
    }

    private void WanderWalkExit()
    {
    }

    #endregion

    #region Scrab Object State

    /// <summary>
    /// Snapshot of scrab fields for save and load, layered on the character state. Clone and IO
    /// must cover the same fields.
    /// </summary>
    public class ScrabObjectState : CharacterObjectState
    {
        /// <summary>
        /// Written first by IO as the format version of this block.
        /// </summary>
        private const int nVersion = 0;

        public ScrabBrain m_savedBrain;
        public ExitState m_savedExitState;
        public TimerState m_savedFollowTimerState;
        public TimerState m_savedFollowPauseTimerState;
        public TimerState m_savedFollowDanceTimerState;
        public TimerState m_savedHowlTimerState;
        public JAWStateMachine.SMStates m_savedPreStateChangeState;
        public bool m_savedFighting;
        public bool m_savedFightWinner;
        public TimerState m_savedSentryTimerState;
        public TimerState m_savedWaitTimerState;
        public BoundsState m_savedHearingRangeState;
        public TimerState m_savedRoarCooldownTimerState;

        public bool m_savedFightInPosition;
        public CharacterPositionInfoState m_savedAbePositionInfoState;

        public bool m_savedSentryTriggered;
        public float m_savedWanderCentreSplineDistance;

        public ScrabDisturbedEventDataState m_savedDisturbedEventDataState;

        public bool m_savedWaitingOnLift;
        public float m_fSavedActualJumpDisplacement;
        public int m_nSavedElevatorsExited;

        /// <summary>
        /// Stores one particle state for each particle system that makes up the fight trail
        /// </summary>
        public List<ParticleSystemState> m_lstSavedFightParticles = new List<ParticleSystemState>();
        public bool m_bSavedEating;

        public TimerState m_cSavedSpinTimer;
        public TimerState m_cSavedPostSpinTimer;

        public int m_nSavedDisturbedByPickUp;
        public bool m_bSavedExitLiftAndDrop;
        public int m_nSavedLiftStationDepartedFrom;

        public bool m_bSavedUsingLift;

        public int m_nSavedScrabToFight;

        public ScrabObjectState()
        {
        }

        /// <summary>
        /// Copies each saved field. The particle list is copied by reference, so a clone shares the
        /// list object with its source.
        /// </summary>
        private ScrabObjectState(ScrabObjectState state) : base(state)
        {
            m_savedBrain = state.m_savedBrain;
            m_savedExitState = state.m_savedExitState;
            m_savedFollowTimerState = state.m_savedFollowTimerState;
            m_savedFollowPauseTimerState = state.m_savedFollowPauseTimerState;
            m_savedFollowDanceTimerState = state.m_savedFollowDanceTimerState;
            m_savedHowlTimerState = state.m_savedHowlTimerState;
            m_savedPreStateChangeState = state.m_savedPreStateChangeState;
            m_savedFighting = state.m_savedFighting;
            m_savedFightWinner = state.m_savedFightWinner;
            m_savedSentryTimerState = state.m_savedSentryTimerState;
            m_savedWaitTimerState = state.m_savedWaitTimerState;
            m_savedHearingRangeState = state.m_savedHearingRangeState;
            m_savedRoarCooldownTimerState = state.m_savedRoarCooldownTimerState;
            m_savedFightInPosition = state.m_savedFightInPosition;
            m_savedAbePositionInfoState = state.m_savedAbePositionInfoState;
            m_savedSentryTriggered = state.m_savedSentryTriggered;
            m_savedWanderCentreSplineDistance = state.m_savedWanderCentreSplineDistance;
            m_savedDisturbedEventDataState = state.m_savedDisturbedEventDataState;
            m_savedWaitingOnLift = state.m_savedWaitingOnLift;
            m_fSavedActualJumpDisplacement = state.m_fSavedActualJumpDisplacement;
            m_nSavedElevatorsExited = state.m_nSavedElevatorsExited;
            m_bSavedEating = state.m_bSavedEating;
            m_cSavedSpinTimer = state.m_cSavedSpinTimer;
            m_cSavedPostSpinTimer = state.m_cSavedPostSpinTimer;
            m_lstSavedFightParticles = state.m_lstSavedFightParticles;
            m_nSavedDisturbedByPickUp = state.m_nSavedDisturbedByPickUp;
            m_bSavedExitLiftAndDrop = state.m_bSavedExitLiftAndDrop;
            m_nSavedLiftStationDepartedFrom = state.m_nSavedLiftStationDepartedFrom;
            m_bSavedUsingLift = state.m_bSavedUsingLift;
            m_nSavedScrabToFight = state.m_nSavedScrabToFight;
        }

        public override ScriptedObjectState Clone()
        {
            return new ScrabObjectState(this);
        }

        /// <summary>
        /// Reads or writes each field in this fixed order, then the base fields. Changing the order
        /// or inserting a field would make data written in the old layout read back wrongly.
        /// </summary>
        public override void IO()
        {
            int nSaveVersion = nVersion;

            IOStream.IO(ref nSaveVersion);
            IOStream.IOEnum<ScrabBrain>(ref m_savedBrain);
            IOStream.IOEnum<ExitState>(ref m_savedExitState);
            App.SaveLoadSystem.IOTimerState(ref m_savedFollowTimerState);
            App.SaveLoadSystem.IOTimerState(ref m_savedFollowPauseTimerState);
            App.SaveLoadSystem.IOTimerState(ref m_savedFollowDanceTimerState);
            App.SaveLoadSystem.IOTimerState(ref m_savedHowlTimerState);
            IOStream.IOEnum<JAWStateMachine.SMStates>(ref m_savedPreStateChangeState);
            IOStream.IO(ref m_savedFighting);
            IOStream.IO(ref m_savedFightWinner);
            App.SaveLoadSystem.IOTimerState(ref m_savedSentryTimerState);
            App.SaveLoadSystem.IOTimerState(ref m_savedWaitTimerState);
            App.SaveLoadSystem.IOBoundsState(ref m_savedHearingRangeState);
            App.SaveLoadSystem.IOTimerState(ref m_savedRoarCooldownTimerState);
            IOStream.IO(ref m_savedFightInPosition);
            App.SaveLoadSystem.IOCharacterPositionInfoState(ref m_savedAbePositionInfoState);
            IOStream.IO(ref m_savedSentryTriggered);
            IOStream.IO(ref m_savedWanderCentreSplineDistance);
            App.SaveLoadSystem.IOScrabDisturbedEventDataState(ref m_savedDisturbedEventDataState);
            IOStream.IO(ref m_savedWaitingOnLift);
            IOStream.IO(ref m_fSavedActualJumpDisplacement);
            IOStream.IO(ref m_nSavedElevatorsExited);
            IOStream.IO(ref m_bSavedEating);
            App.SaveLoadSystem.IOTimerState(ref m_cSavedSpinTimer);
            App.SaveLoadSystem.IOTimerState(ref m_cSavedPostSpinTimer);
            App.SaveLoadSystem.IOParticleSystemStateList(ref m_lstSavedFightParticles);
            IOStream.IO(ref m_nSavedDisturbedByPickUp);
            IOStream.IO(ref m_bSavedExitLiftAndDrop);
            IOStream.IO(ref m_nSavedLiftStationDepartedFrom);
            IOStream.IO(ref m_bSavedUsingLift);
            IOStream.IO(ref m_nSavedScrabToFight);

            base.IO();
        }

        public override SaveLoad.ClassID GetClassID()
        {
            return SaveLoad.ClassID.ScrabObjectState;
        }
    }

    #endregion

    #region DisturbedEventData

    /// <summary>
    /// Current target of interest and the ear event that found it. A null target means no target,
    /// and None means it was found by sight, a scrab or a script.
    /// </summary>
    public struct DisturbedEventData
    {
        public Transform cTarget;
        public EventEar.Event eEventEarEvent;
    }

    #endregion

    /// <summary>
    /// Side a lift exit must face. ExitElevator turns until facing Left or Right, and None accepts
    /// either.
    /// </summary>
    public enum ExitElevatorDirection
    {
        None,
        Left,
        Right
    }

    /// <summary>
    /// When true, counted lift exits lead into a fall in BrainlessExitLiftExecute instead of
    /// walking off.
    /// </summary>
    public bool m_bExitLiftAndDrop;

    public ExitElevatorDirection m_eExitElevatorDirection;

    /// <summary>
    /// Set when the Mudokon fight begins. It makes a finished pierce on a dead target roar and
    /// wander instead of dancing.
    /// </summary>
    private bool m_bFightingMudokon = false;
}
