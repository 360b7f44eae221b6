/*
 * Drives a grinder's animator through four machine states: slow, fast, and a resting and sweeping
 * pulse pair, with the start chosen in Start from the inspector's GrinderState. Slow and fast loop
 * on their own: whenever the animator sits in Idle, they start a wait timer and, when it expires,
 * launch a sweep at the difficulty-scaled speed. GrinderToggleSpeed swaps between slow and fast.
 * Pulse grinders rest until GrinderActivate raises a one-shot flag, then run a single fast sweep
 * and return to rest. Live grinders are kept in a static list, and the nested state class saves
 * flags, mode, animator parameters and the timer.
 */
using System;
using System.Collections.Generic;

[System.Serializable]
[UnityEngine.AddComponentMenu("Scripts/Mechanical/Grinder/Grinder")]
public class Grinder : JAWStateDriven
{
    /// <summary>
    /// Registry of every grinder between Awake and OnDestroy; 32 is only the initial capacity.
    /// </summary>
    public static List<Grinder> m_lstGrinders = new List<Grinder>(32);

    /// <summary>
    /// Kept only when its Search over character-type spline objects returns true in Start;
    /// otherwise the component is destroyed.
    /// </summary>
    public BezierSplineGOController m_cObstacleCheckController;

    /// <summary>
    /// One-shot activation request; only PulseSlowExecute acts on it, and PulseSlowEnter clears it.
    /// </summary>
    private bool m_bActivated = false;
    /// <summary>
    /// True from the moment the wait timer is started until the sweep returns to Idle; FastExit and
    /// SlowExit also clear it.
    /// </summary>
    private bool m_bGrinding = false;

    [UnityEngine.SerializeField]
    private GrinderState m_eState;
    /// <summary>
    /// Copy of the inspector choice taken in Start before any state entry can change m_eState.
    /// </summary>
    private GrinderState m_eInitialState;

    public GrinderState State
    {
        get { return m_eState; }
        set { m_eState = value; }
    }

    /// <summary>
    /// Speeds feed the animator's fSpeed parameter and waits set the grind timer's length, each
    /// read at the current difficulty; a speed of zero or less keeps the slow or fast cycle from
    /// starting.
    /// </summary>
    public DifficultyValuesFloat m_cSlowSpeed;
    public DifficultyValuesFloat m_cSlowWait;
    public DifficultyValuesFloat m_cFastSpeed;
    public DifficultyValuesFloat m_cFastWait;

    #region Speeds

    public float SlowSpeed
    {
        get { return m_cSlowSpeed.GetDifficultyValue(); }
    }

    public float FastSpeed
    {
        get { return m_cFastSpeed.GetDifficultyValue(); }
    }

    #endregion

    /// <summary>
    /// Created when the component is constructed, so it exists before Awake; the slow and fast
    /// states reuse this one timer.
    /// </summary>
    private Timer m_grindTimer = TimerManager.GetTimer(false);

    /// <summary>
    /// Pulse covers two machine states: PulseSlow as the resting state and PulseFast for the single
    /// sweep.
    /// </summary>
    public enum GrinderState : int
    {
        Slow = 0, 
        Fast = 1, 
        Pulse = 2
    }

    #region Monobehaviour

    /// <summary>
    /// Registers before base.Awake; every state handler drives m_cAnimator, so a grinder needs an
    /// Animator on itself or a child.
    /// </summary>
    public override void Awake()
    {
        m_lstGrinders.Add(this);
        base.Awake();

        m_cAnimator = transform.GetComponentInChildren<UnityEngine.Animator>();
    }

    public override void OnDestroy()
    {
        m_lstGrinders.Remove(this);
        base.OnDestroy();
    }

    public override void Start()
    {
        if (m_cObstacleCheckController != null)
        {
            if (!m_cObstacleCheckController.Search(false, 
                                                   new BezierSplineGO.BezierSplineGOTypes[]{BezierSplineGO.BezierSplineGOTypes.character}))
            {
                Destroy(m_cObstacleCheckController);
            }
        }

        Dictionary<JAWStateMachine.SMStates, JAWState> dictStates = new Dictionary<JAWStateMachine.SMStates, JAWState>(MyStateMachineComparer.Instance);
        dictStates.Add(JAWStateMachine.SMStates.GrinderFast, new JAWState(this.FastEnter,
                                                                     this.FastExecute,
                                                                     this.FastExit)
                       );
        dictStates.Add(JAWStateMachine.SMStates.GrinderSlow, new JAWState(this.SlowEnter,
                                                                     this.SlowExecute,
                                                                     this.SlowExit)
                       );
        dictStates.Add(JAWStateMachine.SMStates.GrinderPulseFast, new JAWState(this.PulseFastEnter,
                                                                     this.PulseFastExecute,
                                                                     this.PulseFastExit)
                       );
        dictStates.Add(JAWStateMachine.SMStates.GrinderPulseSlow, new JAWState(this.PulseSlowEnter,
                                                                     this.PulseSlowExecute,
                                                                     this.PulseSlowExit)
                       );


        m_eInitialState = m_eState;
        // Slow and Fast start in their looping states; Pulse starts in PulseSlow, waiting for
        // GrinderActivate.
        switch (m_eState)
        {
            case GrinderState.Slow:
            {
                Init(dictStates, JAWStateMachine.SMStates.GrinderSlow);
                break;
            }
            case GrinderState.Fast:
            {
                Init(dictStates, JAWStateMachine.SMStates.GrinderFast);
                break;
            }
            case GrinderState.Pulse:
            {
                Init(dictStates, JAWStateMachine.SMStates.GrinderPulseSlow);
                break;
            }
            default:
                break;
        }


        base.Start();
    }

    #endregion


    #region Publicly exposed events

    /// <summary>
    /// Toggles between a fast state and a slow state.
    /// </summary>
    public void GrinderToggleSpeed()
    {
        // Pulse grinders are left alone. Because the enter handlers update m_eState, repeated
        // calls alternate Slow, Fast, Slow.
        switch (m_eState)
        {
            case GrinderState.Slow:
                SetState(JAWStateMachine.SMStates.GrinderFast, false, false);
                break;

            case GrinderState.Fast:
                SetState(JAWStateMachine.SMStates.GrinderSlow, false, false);
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// [One shot] Sets the Grinder into motion.  Slow(Fast) Grinders go slow(fast).
    /// Pulse Grinders go fast then stop after one period.
    /// </summary>
    public void GrinderActivate()
    {
        // Only raises the flag; nothing happens until PulseSlowExecute sees it, so in this file
        // slow and fast grinders do not react to it.
        if (!m_bActivated)
        {
            m_bActivated = true;
        }
    }

    #endregion

    #region State Machine states


    #region Fast state

    private void FastEnter()
    {
        m_eState = GrinderState.Fast;
    }

    /// <summary>
    /// Each frame steps a three-phase cycle. In Idle, with no blend and a positive speed, it starts
    /// the wait timer; when the timer expires, FastGrind sets InStateTransition and the animator
    /// floats. Once the animator is back in Idle and not blending, the floats are zeroed and both
    /// flags cleared, so the next frame starts another wait.
    /// </summary>
    private void FastExecute()
    {
        if (!InStateTransition)
        {
            if (!m_bGrinding)
            {
                if (CurrentStateInfo.nameHash == m_nIdleState &&
                    !m_cAnimator.IsInTransition(0) &&
                    m_cFastSpeed.GetDifficultyValue() > 0.0f)
                {
                    m_bGrinding = true;
                    m_grindTimer.Start(m_cFastWait.GetDifficultyValue());
                }
            }
        }
        else
        {
            if (CurrentStateInfo.nameHash == m_nIdleState &&
                !m_cAnimator.IsInTransition(0))
            {
                m_cAnimator.SetFloat("fGrinding", 0.0f);
                m_cAnimator.SetFloat("fSpeed", 0.0f);

                InStateTransition = false;
                m_bGrinding = false;
            }
        }

        // Reset right after expiry so each expired timer triggers exactly one sweep.
        if (m_bGrinding)
        {
            if (m_grindTimer != null &&
                m_grindTimer.State == Timer.TimerState.Expired)
            {
                m_grindTimer.Reset();
                FastGrind();
            }
        }
    }

    /// <summary>
    /// Clears the grinding flag and fGrinding so the next state does not inherit a half-run cycle.
    /// </summary>
    private void FastExit()
    {
        StopCoroutine("FastWait");
        m_bGrinding = false;
        m_cAnimator.SetFloat("fGrinding", 0.0f);
    }

    /// <summary>
    /// Setting InStateTransition makes FastExecute wait for the animator to return to Idle instead
    /// of starting another wait.
    /// </summary>
    private void FastGrind()
    {
        InStateTransition = true;
        m_cAnimator.SetFloat("fGrinding", 1.0f);
        m_cAnimator.SetFloat("fSpeed", m_cFastSpeed.GetDifficultyValue());
        UnityEngine.Transform cLoopBack = transform.Find("grinder_arm");
        
        AkSoundEngine.PostEvent("Play_Meat_Cutter_Move_Fast", this.gameObject);
    }

    #endregion

    #region PulseFast state

    /// <summary>
    /// Starts the sweep at once, with no wait timer.
    /// </summary>
    private void PulseFastEnter()
    {

        m_cAnimator.SetFloat("fGrinding", 1.0f);
        m_cAnimator.SetFloat("fSpeed", m_cFastSpeed.GetDifficultyValue());
        AkSoundEngine.PostEvent("Play_Meat_Cutter_Move_Fast", this.gameObject);
    }

    /// <summary>
    /// Returns to rest once the animator is back in Idle with no blend in progress.
    /// </summary>
    private void PulseFastExecute()
    {
        if (CurrentStateInfo.nameHash == m_nIdleState &&
            !m_cAnimator.IsInTransition(0))
        {
            SetState(JAWStateMachine.SMStates.GrinderPulseSlow, false, false);
        }
    }

    private void PulseFastExit()
    {
    }

    #endregion

    #region PulseSlow state

    /// <summary>
    /// Clearing the flag here drops any GrinderActivate call made during the fast sweep, so each
    /// call made while resting gives one pulse.
    /// </summary>
    private void PulseSlowEnter()
    {
        m_bActivated = false;
        m_cAnimator.SetFloat("fGrinding", 0.0f);
        m_cAnimator.SetFloat("fSpeed", 0.0f);
        AkSoundEngine.PostEvent("Play_Meat_Cutter_Move_Slow", this.gameObject);
    }

    private void PulseSlowExecute()
    {
        if (m_bActivated)
        {
            SetState(JAWStateMachine.SMStates.GrinderPulseFast, false, false);
        }
    }

    private void PulseSlowExit()
    {
    }

    #endregion

    #region Slow State

    private void SlowEnter()
    {
        m_eState = GrinderState.Slow;
    }

    /// <summary>
    /// Same cycle as FastExecute, using the slow speed and slow wait.
    /// </summary>
    private void SlowExecute()
    {
        if (!InStateTransition)
        {
            if (!m_bGrinding)
            {
                if (CurrentStateInfo.nameHash == m_nIdleState &&
                    !m_cAnimator.IsInTransition(0) &&
                    m_cSlowSpeed.GetDifficultyValue() > 0.0f)
                {
                    m_bGrinding = true;
                    m_grindTimer.Start(m_cSlowWait.GetDifficultyValue());
                }
            }
        }
        else
        {
            if (CurrentStateInfo.nameHash == m_nIdleState &&
                !m_cAnimator.IsInTransition(0))
            {
                m_cAnimator.SetFloat("fGrinding", 0.0f);
                m_cAnimator.SetFloat("fSpeed", 0.0f);

                InStateTransition = false;
                m_bGrinding = false;
            }
        }

        if (m_bGrinding)
        {
            if (m_grindTimer != null &&
                m_grindTimer.State == Timer.TimerState.Expired)
            {
                m_grindTimer.Reset();
                SlowGrind();
            }
        }
    }

    private void SlowExit()
    {
        StopCoroutine("SlowWait");
        m_bGrinding = false;
        m_cAnimator.SetFloat("fGrinding", 0.0f);
    }

    /// <summary>
    /// Sets InStateTransition so SlowExecute waits for Idle before the next wait.
    /// </summary>
    private void SlowGrind()
    {
        InStateTransition = true;
        m_cAnimator.SetFloat("fGrinding", 1.0f);
        m_cAnimator.SetFloat("fSpeed", m_cSlowSpeed.GetDifficultyValue());
        UnityEngine.Transform cLoopBack = transform.Find("grinder_arm");

        AkSoundEngine.PostEvent("Play_Meat_Cutter_Move_Slow", this.gameObject);
    }

    #endregion
    #endregion

    #region SaveRestore

    /// <summary>
    /// Snapshot of the grinder's flags, mode, animator parameters and timer, layered on the
    /// state-driven base.
    /// </summary>
    public class GrinderObjectState : StateDrivenObjectState
    {
        private const int nVersion = 0;
        public bool m_savedActivated;
        public bool m_savedGrinding;
        public GrinderState m_savedState;
        public float m_savedAnimatorGrinding;
        public float m_savedAnimatorSpeed;
        public TimerState m_savedGrindTimerState;

        public GrinderObjectState() { }

        private GrinderObjectState(GrinderObjectState state)
            : base(state)
        {
            m_savedActivated = state.m_savedActivated;
            m_savedGrinding = state.m_savedGrinding;
            m_savedState = state.m_savedState;
            m_savedAnimatorGrinding = state.m_savedAnimatorGrinding;
            m_savedAnimatorSpeed = state.m_savedAnimatorSpeed;
            m_savedGrindTimerState = state.m_savedGrindTimerState;
        }

        public override ScriptedObjectState Clone()
        {
            return new GrinderObjectState(this);
        }

        /// <summary>
        /// Call order is the saved layout: version, the two flags, the mode as an enum, both
        /// animator floats, the timer, then the base data; changing it misreads existing data.
        /// </summary>
        public override void IO()
        {
            // Always save a version number before any data
            int nVersion = 0;
            IOStream.IO(ref nVersion);

            IOStream.IO(ref m_savedActivated);
            IOStream.IO(ref m_savedGrinding);
            IOStream.IOEnum<GrinderState>(ref m_savedState);
            IOStream.IO(ref m_savedAnimatorGrinding);
            IOStream.IO(ref m_savedAnimatorSpeed);


            App.SaveLoadSystem.IOTimerState(ref m_savedGrindTimerState);

            base.IO();
        }

        public override SaveLoad.ClassID GetClassID()
        {
            return SaveLoad.ClassID.GrinderObjectState;
        }
    }

    /// <summary>
    /// Reads fGrinding and fSpeed back from the animator so a save taken mid-sweep keeps the
    /// running parameters.
    /// </summary>
    public override bool StoreState()
    {
        ObjectState = new GrinderObjectState();
        GrinderObjectState grinderObjectState = ObjectState as GrinderObjectState;

        grinderObjectState.m_savedActivated = m_bActivated;
        grinderObjectState.m_savedGrinding = m_bGrinding;
        grinderObjectState.m_savedState = m_eState;
        grinderObjectState.m_savedAnimatorGrinding = m_cAnimator.GetFloat("fGrinding");
        grinderObjectState.m_savedAnimatorSpeed = m_cAnimator.GetFloat("fSpeed");
        grinderObjectState.m_savedGrindTimerState = Savable.SaveTimerState(m_grindTimer);
        
        base.StoreState();

        return (true);
    }

    /// <summary>
    /// Skipped when the object will reset on level load, unless forced. The base is restored first,
    /// then flags, mode, animator floats and the timer.
    /// </summary>
    public override void RestoreState(bool bForceRestore = false)
    {
        if (!bForceRestore && WillResetOnLevelLoad())
        {
            return;
        }

        GrinderObjectState grinderObjectState = ObjectState as GrinderObjectState;

        base.RestoreState();

        m_bActivated = grinderObjectState.m_savedActivated;
        m_bGrinding = grinderObjectState.m_savedGrinding;
        m_eState = grinderObjectState.m_savedState;
        m_cAnimator.SetFloat("fGrinding", grinderObjectState.m_savedAnimatorGrinding);
        m_cAnimator.SetFloat("fSpeed", grinderObjectState.m_savedAnimatorSpeed);       
        Savable.RestoreTimerState(grinderObjectState.m_savedGrindTimerState, ref m_grindTimer);

    }
    public override bool UpdateState()
    {
        return (StoreState());
    }
    #endregion
    /// <summary>
    /// Compared against CurrentStateInfo.nameHash, so the animator controller needs a state at the
    /// full path Base Layer.Idle.
    /// </summary>
    private static int m_nIdleState = UnityEngine.Animator.StringToHash("Base Layer.Idle");
}
