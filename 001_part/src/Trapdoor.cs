/*
 * Drives a trapdoor through a table of state-machine states, each with enter, execute and exit
 * actions, keyed by SMStates and built in Awake. Besides the machine's state it keeps its own
 * States value in m_eState. Public calls such as TrapdoorOpen, TrapdoorClose and TrapdoorActivate
 * check that value before switching, and Update turns it into the m_bOpen flag used by
 * OnTriggerEnter. Execute actions poll the Animator until the open or closed animation has
 * settled, then run timers that hand over to the next state. StoreState and RestoreState copy
 * m_eState, the timers, the collider flag and the Animator's bOpen so a load resumes mid-cycle.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Scripts/Mechanical/Trapdoor/Trapdoor")]
[Serializable]
public class Trapdoor : JAWStateDriven
{
    public BezierSplineGOController m_cObstacleCheckMarkerLeft;
    public BezierSplineGOController m_cObstacleCheckMarkerRight;
    public bool m_bObstacle;
    private bool m_bDebugLogEnable;
    /// <summary>
    /// Transforms that entered the trigger while the trapdoor was open; Update clears it whenever
    /// the door is not open.
    /// </summary>
    public List<Transform> m_lstObjectsWhichFellIntoTrapdoor = new List<Transform>();
    public bool m_bLastOpen;
    /// <summary>
    /// Every live trapdoor registers here in Awake and is removed in OnDestroy.
    /// </summary>
    public static List<Trapdoor> m_lstTrapdoors = new List<Trapdoor>(0x20);
    /// <summary>
    /// Index into m_lstPattern of the hold time now counting; IncrementPatternIndex wraps it to
    /// zero.
    /// </summary>
    private int m_nPatternIndex;
    [SerializeField]
    private InitialStates m_eInitialState;
    public bool m_bOpen;
    public States m_eLastState = States.Closed;
    public States m_eState;
    /// <summary>
    /// Hashes of the Animator state paths, compared with nameHash of the current state info, so the
    /// Animator's base layer must have states named Open and Closed.
    /// </summary>
    private static int m_nOpenState = Animator.StringToHash("Base Layer.Open");
    private static int m_nClosedState = Animator.StringToHash("Base Layer.Closed");
    /// <summary>
    /// True from ActivateEnter until OpenEnter or ClosedEnter clears it, which blocks
    /// TrapdoorActivate during an activation cycle.
    /// </summary>
    private bool m_activated;
    [SerializeField]
    private float m_fTriggerWaitTime;
    /// <summary>
    /// Seconds counted since the open or closed animation settled; shared by the activation and
    /// pattern states and reset to zero when a hold ends.
    /// </summary>
    private float m_triggerTime;
    private bool m_triggered;
    public List<Collider> m_colliders;
    [SerializeField]
    private List<float> m_lstPattern;
    /// <summary>
    /// Tracks whether enableCollision or disableCollision ran last, so callers can skip re-enabling
    /// colliders that are already active.
    /// </summary>
    private bool m_bCollidersEnabled = true;

    /// <summary>
    /// Flips the door for one activation. From Open or Opening it enters ActivateClosed and queues
    /// TrapdoorOpen to follow; from Closed or Closeing it enters ActivateOpen and queues
    /// TrapdoorClosed. After the wait, the door returns to where it was. In any other state, only
    /// m_activated is set.
    /// </summary>
    private void ActivateEnter()
    {
        m_activated = true;
        if ((m_eState == States.Open) || (m_eState == States.Opening))
        {
            m_eState = States.ActivatedClosed;
            SetState(JAWStateMachine.SMStates.TrapdoorActivateClosed, false, false);
            EnqueueState(JAWStateMachine.SMStates.TrapdoorOpen);
        }
        else if ((m_eState == States.Closed) || (m_eState == States.Closeing))
        {
            m_eState = States.ActivatedOpen;
            SetState(JAWStateMachine.SMStates.TrapdoorActivateOpen, false, false);
            EnqueueState(JAWStateMachine.SMStates.TrapdoorClosed);
        }
    }

    private void ActivateExecute()
    {
    }

    private void ActivateExit()
    {
    }

    private void ActivateClosedEnter()
    {
        m_cAnimator.SetBool("bOpen", false);
        m_eState = States.ActivatedClosed;
    }

    private void ActivateClosedExecute()
    {
        // Runs once per entry: when the Animator sits in Closed and is not transitioning,
        // InStateTransition is set so later frames skip this block, the hold timer starts and
        // colliders are switched back on.
        if (!InStateTransition && ((m_cCurrentStateInfo.nameHash == m_nClosedState) && !m_cAnimator.IsInTransition(0)))
        {
            InStateTransition = true;
            m_triggered = true;
            if (!m_bCollidersEnabled)
            {
                enableCollision();
            }
        }
        if (m_triggered)
        {
            m_triggerTime += Time.deltaTime;
            // With a wait time of zero the hold ends in the same frame the animation settles, as
            // long as Time.deltaTime is above zero, because the test is strictly greater.
            if (m_triggerTime > m_fTriggerWaitTime)
            {
                m_triggerTime = 0f;
                m_triggered = false;
                // Moves on through the state queue to the TrapdoorOpen that ActivateEnter queued.
                NextState();
            }
        }
    }

    private void ActivateClosedExit()
    {
    }

    private void ActivateOpenEnter()
    {
        m_cAnimator.SetBool("bOpen", true);
        m_eState = States.ActivatedOpen;
    }

    private void ActivateOpenExecute()
    {
        // Same once-per-entry check as the closed case, but for the Open animator state; here
        // colliders are re-enabled only after the hold, when the door leaves the open position.
        if (!InStateTransition && ((m_cCurrentStateInfo.nameHash == m_nOpenState) && !m_cAnimator.IsInTransition(0)))
        {
            InStateTransition = true;
            m_triggered = true;
        }
        if (m_triggered)
        {
            m_triggerTime += Time.deltaTime;
            if (m_triggerTime > m_fTriggerWaitTime)
            {
                m_triggerTime = 0f;
                m_triggered = false;
                NextState();
                if (!m_bCollidersEnabled)
                {
                    enableCollision();
                    if (m_bDebugLogEnable)
                    {
                    }
                }
            }
        }
    }

    private void ActivateOpenExit()
    {
    }

    public override void Awake()
    {
        base.gameObject.layer = PhysicsMasks.TriggerLayer;
        m_lstTrapdoors.Add(this);
        base.Awake();

        // Each SMStates value maps to its enter, execute and exit actions; the map uses
        // MyStateMachineComparer for key lookups.
        Dictionary<JAWStateMachine.SMStates, JAWState> dictionary = new Dictionary<JAWStateMachine.SMStates, JAWState>(MyStateMachineComparer.Instance);
        dictionary.Add(JAWStateMachine.SMStates.TrapdoorActivate, new JAWState(new Action(ActivateEnter), new Action(ActivateExecute), new Action(ActivateExit)));
        dictionary.Add(JAWStateMachine.SMStates.TrapdoorActivateOpen, new JAWState(new Action(ActivateOpenEnter), new Action(ActivateOpenExecute), new Action(ActivateOpenExit)));
        dictionary.Add(JAWStateMachine.SMStates.TrapdoorActivateClosed, new JAWState(new Action(ActivateClosedEnter), new Action(ActivateClosedExecute), new Action(ActivateClosedExit)));
        dictionary.Add(JAWStateMachine.SMStates.TrapdoorOpen, new JAWState(new Action(OpenEnter), new Action(OpenExecute), new Action(OpenExit)));
        dictionary.Add(JAWStateMachine.SMStates.TrapdoorClosed, new JAWState(new Action(ClosedEnter), new Action(ClosedExecute), new Action(ClosedExit)));
        dictionary.Add(JAWStateMachine.SMStates.TrapdoorPattern, new JAWState(new Action(PatternEnter), new Action(PatternExecute), new Action(PatternExit)));
        dictionary.Add(JAWStateMachine.SMStates.TrapdoorPatternOpen, new JAWState(new Action(PatternOpenEnter), new Action(PatternOpenExecute), new Action(PatternOpenExit)));
        dictionary.Add(JAWStateMachine.SMStates.TrapdoorPatternClosed, new JAWState(new Action(PatternClosedEnter), new Action(PatternClosedExecute), new Action(PatternClosedExit)));
        dictionary.Add(JAWStateMachine.SMStates.TrapdoorIdle, new JAWState(new Action(IdleEnter), new Action(IdleExecute), new Action(IdleExit)));
        Dictionary<JAWStateMachine.SMStates, JAWState> stateMap = dictionary;
        // The serialized initial state picks the starting state; Idle and the activation states
        // cannot be chosen here.
        switch (m_eInitialState)
        {
            case InitialStates.Open:
                Init(stateMap, JAWStateMachine.SMStates.TrapdoorOpen);
                break;

            case InitialStates.Closed:
                Init(stateMap, JAWStateMachine.SMStates.TrapdoorClosed);
                break;

            case InitialStates.Pattern:
                Init(stateMap, JAWStateMachine.SMStates.TrapdoorPattern);
                break;
        }
    }

    /// <summary>
    /// Closeing marks the closing animation in progress, and ClosedExecute promotes it to Closed;
    /// clearing m_activated ends any activation cycle.
    /// </summary>
    private void ClosedEnter()
    {
        m_cAnimator.SetBool("bOpen", false);
        m_eState = States.Closeing;
        m_activated = false;
    }

    private void ClosedExecute()
    {
        // normalizedTime reaching 1 means the current clip has played through once; also waiting
        // for no transition keeps the check on the closed clip rather than the one being left.
        if ((CurrentStateInfo.normalizedTime >= 1f) && !m_cAnimator.IsInTransition(0))
        {
            if (m_bDebugLogEnable && (m_eState != States.Closed))
            {
            }
            if (!m_bCollidersEnabled)
            {
                if (m_bDebugLogEnable)
                {
                }
                enableCollision();
            }
            m_eState = States.Closed;
        }
    }

    private void ClosedExit()
    {
    }

    /// <summary>
    /// Idle does nothing each frame; ResetClosed and ResetOpen park the trapdoor here until another
    /// call switches state.
    /// </summary>
    private void IdleEnter()
    {
    }

    private void IdleExecute()
    {
    }

    private void IdleExit()
    {
    }

    private void OpenEnter()
    {
        m_eState = States.Opening;
        m_cAnimator.SetBool("bOpen", true);
        m_activated = false;
    }

    private void OpenExecute()
    {
        if ((CurrentStateInfo.normalizedTime >= 1f) && !m_cAnimator.IsInTransition(0))
        {
            m_eState = States.Open;
        }
    }

    private void OpenExit()
    {
    }

    /// <summary>
    /// Wraps at the list's length: with three entries the index runs 0, 1, 2, 0.
    /// </summary>
    private void IncrementPatternIndex()
    {
        m_nPatternIndex++;
        if (m_nPatternIndex == m_lstPattern.Count)
        {
            m_nPatternIndex = 0;
        }
    }

    /// <summary>
    /// A pattern starts in the open position, holding for Pattern[m_nPatternIndex] seconds once the
    /// animation settles.
    /// </summary>
    private void PatternEnter()
    {
        SetState(JAWStateMachine.SMStates.TrapdoorPatternOpen, false, false);
    }

    private void PatternExecute()
    {
    }

    private void PatternExit()
    {
    }

    private void PatternClosedEnter()
    {
        m_eState = States.PatternClosed;
        m_cAnimator.SetBool("bOpen", false);
    }

    private void PatternClosedExecute()
    {
        // Once-per-entry settle check, as in the activation states; the closed position also turns
        // colliders back on.
        if (!InStateTransition && ((m_cCurrentStateInfo.nameHash == m_nClosedState) && !m_cAnimator.IsInTransition(0)))
        {
            InStateTransition = true;
            m_triggered = true;
            if (!m_bCollidersEnabled)
            {
                enableCollision();
            }
        }
        if (m_triggered)
        {
            m_triggerTime += Time.deltaTime;
            // The hold time is read straight from the pattern list, so it needs at least one entry
            // while a pattern runs.
            if (m_triggerTime > Pattern[m_nPatternIndex])
            {
                m_triggerTime = 0f;
                m_triggered = false;
                PatternClosedHold();
            }
        }
    }

    private void PatternClosedExit()
    {
    }

    private void PatternClosedHold()
    {
        IncrementPatternIndex();
        SetState(JAWStateMachine.SMStates.TrapdoorPatternOpen, false, false);
    }

    private void PatternOpenEnter()
    {
        m_eState = States.PatternOpen;
        m_cAnimator.SetBool("bOpen", true);
    }

    private void PatternOpenExecute()
    {
        if (!InStateTransition && ((m_cCurrentStateInfo.nameHash == m_nOpenState) && !m_cAnimator.IsInTransition(0)))
        {
            InStateTransition = true;
            m_triggered = true;
        }
        if (m_triggered)
        {
            m_triggerTime += Time.deltaTime;
            if (m_triggerTime > Pattern[m_nPatternIndex])
            {
                m_triggerTime = 0f;
                m_triggered = false;
                PatternOpenHold();
            }
        }
    }

    private void PatternOpenExit()
    {
    }

    /// <summary>
    /// The index advances on every hold, open or closed. With Pattern {2, 1, 0.5}, the door holds
    /// open 2 s, closed 1 s and open 0.5 s, then closed 2 s. An odd entry count therefore shifts
    /// which times fall on open and which on closed.
    /// </summary>
    private void PatternOpenHold()
    {
        IncrementPatternIndex();
        SetState(JAWStateMachine.SMStates.TrapdoorPatternClosed, false, false);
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

    public float TriggerWaitTime
    {
        get
        {
            return m_fTriggerWaitTime;
        }
        set
        {
            m_fTriggerWaitTime = value;
        }
    }

    public List<float> Pattern
    {
        get
        {
            return m_lstPattern;
        }
    }

    /// <summary>
    /// New entries start with a hold of zero seconds, which ends on the frame the animation
    /// settles.
    /// </summary>
    public void AddPatternEntry()
    {
        Pattern.Add(0f);
    }

    public void RemovePatternEntry(int nIndex)
    {
        Pattern.RemoveAt(nIndex);
    }

    /// <summary>
    /// Opening is accepted from Closed, Closeing or ActivatedOpen, and calls in any other state are
    /// ignored. The queue is cleared first so a TrapdoorClosed queued by ActivateEnter does not
    /// follow.
    /// </summary>
    public void TrapdoorOpen()
    {
        if ((((m_eState == States.Closed) || (m_eState == States.Closeing)) || (m_eState == States.ActivatedOpen)))
        {
            if (m_bDebugLogEnable)
            {
            }
            ClearStateQueue();
            SetState(JAWStateMachine.SMStates.TrapdoorOpen, false, false);
        }
        else if (m_bDebugLogEnable)
        {
        }
    }

    /// <summary>
    /// Closing is only accepted while Open or Opening, so an activation or pattern cycle is not
    /// interrupted; the state queue is left as it is.
    /// </summary>
    public void TrapdoorClose()
    {
        if (m_bDebugLogEnable)
        {
        }
        if ((m_eState == States.Open) || (m_eState == States.Opening))
        {
            if (m_bDebugLogEnable)
            {
            }
            SetState(JAWStateMachine.SMStates.TrapdoorClosed, false, false);
        }
        else if (m_bDebugLogEnable)
        {
        }
    }

    /// <summary>
    /// Snaps the Animator to closed through the bResetClosed trigger, clears the opposite reset
    /// flag, sets m_eState directly and parks the machine in Idle, skipping the wait for the
    /// closing animation.
    /// </summary>
    public void ResetClosed()
    {
        m_cAnimator.SetTrigger("bResetClosed");
        m_cAnimator.SetBool("bResetOpen", false);
        m_cAnimator.SetBool("bOpen", false);
        m_eState = States.Closed;
        SetState(JAWStateMachine.SMStates.TrapdoorIdle, false, false);
    }

    /// <summary>
    /// Mirror of ResetClosed for the open position.
    /// </summary>
    public void ResetOpen()
    {
        m_cAnimator.SetTrigger("bResetOpen");
        m_cAnimator.SetBool("bResetClosed", false);
        m_cAnimator.SetBool("bOpen", true);
        m_eState = States.Open;
        SetState(JAWStateMachine.SMStates.TrapdoorIdle, false, false);
    }

    /// <summary>
    /// Ignored while m_activated is set. The m_eState check runs after SetState, so the value it
    /// sees depends on whether ActivateEnter has already updated it.
    /// </summary>
    public void TrapdoorActivate()
    {
        if (!m_activated)
        {
            SetState(JAWStateMachine.SMStates.TrapdoorActivate, false, false);
            if (((m_eState == States.Open) || (m_eState == States.Opening)) || (m_eState == States.ActivatedOpen))
            {
                if (!m_bCollidersEnabled)
                {
                    enableCollision();
                    if (m_bDebugLogEnable)
                    {
                    }
                }
            }
        }
        else
        {
        }
    }

    /// <summary>
    /// Hides every collider by deactivating its game object, which also deactivates anything else
    /// on those objects.
    /// </summary>
    private void disableCollision()
    {
        if (m_bDebugLogEnable)
        {
        }
        foreach (Collider collider in m_colliders)
        {
            collider.gameObject.SetActive(false);
        }
        m_bCollidersEnabled = false;
    }

    public class TrapDoorObjectState : StateDrivenObjectState
    {
        private const int nVersion = 0;
        public States m_savedState;
        public int m_savedPatternIndex;
        public bool m_savedTiggered;
        public float m_savedTriggerTime;
        public bool m_savedActivated;
        public bool m_savedCollidersEnabled;
        public bool m_savedAnimatorOpen;

        public TrapDoorObjectState()
        {
        }

        /// <summary>
        /// Used by Clone to copy every saved field on top of the base state's copy.
        /// </summary>
        private TrapDoorObjectState(TrapDoorObjectState state) : base(state)
        {
            m_savedState = state.m_savedState;
            m_savedPatternIndex = state.m_savedPatternIndex;
            m_savedTiggered = state.m_savedTiggered;
            m_savedTriggerTime = state.m_savedTriggerTime;
            m_savedActivated = state.m_savedActivated;
            m_savedCollidersEnabled = state.m_savedCollidersEnabled;
            m_savedAnimatorOpen = state.m_savedAnimatorOpen;
        }

        public override ScriptedObjectState Clone()
        {
            return new TrapDoorObjectState(this);
        }

        /// <summary>
        /// Order here is the stored layout: version, then each saved field, then the base state;
        /// reading and writing share this order.
        /// </summary>
        public override void IO()
        {
            int a = nVersion;
            IOStream.IO(ref a);
            IOStream.IOEnum<States>(ref m_savedState);
            IOStream.IO(ref m_savedPatternIndex);
            IOStream.IO(ref m_savedTiggered);
            IOStream.IO(ref m_savedTriggerTime);
            IOStream.IO(ref m_savedActivated);
            IOStream.IO(ref m_savedCollidersEnabled);
            IOStream.IO(ref m_savedAnimatorOpen);
            base.IO();
        }

        public override SaveLoad.ClassID GetClassID()
        {
            return SaveLoad.ClassID.TrapDoorObjectState;
        }
    }

    private void enableCollision()
    {
        if (m_bDebugLogEnable)
        {
        }
        foreach (Collider collider in m_colliders)
        {
            collider.gameObject.SetActive(true);
        }
        m_bCollidersEnabled = true;
    }

    public enum InitialStates
    {
        Open,
        Closed,
        Pattern
    }

    /// <summary>
    /// Opening and Closeing cover an animation in progress, while the Activated and Pattern values
    /// mirror the matching machine states; Update treats Open, Opening, ActivatedOpen and
    /// PatternOpen as open.
    /// </summary>
    public enum States
    {
        Open,
        Opening,
        Closed,
        Closeing,
        ActivatedOpen,
        ActivatedClosed,
        PatternOpen,
        PatternClosed
    }

    /// <summary>
    /// Unlike TrialEffectBase, a fresh state object is made on every store.
    /// </summary>
    public override bool StoreState()
    {
        // set up the state to save to in the object
        ObjectState = new TrapDoorObjectState();
        // retrieve a reference of the objectstate with the correct type
        TrapDoorObjectState objectState = ObjectState as TrapDoorObjectState;

        // save important state/pointer information
        objectState.m_savedState = m_eState;
        objectState.m_savedPatternIndex = m_nPatternIndex;
        objectState.m_savedTiggered = m_triggered;
        objectState.m_savedTriggerTime = m_triggerTime;
        objectState.m_savedActivated = m_activated;
        // find if the colliders are enabled (state won't be otherwise restored properly during save/loads)
        objectState.m_savedCollidersEnabled = m_bCollidersEnabled;

        // grabs the trapdoors animator's open/closed state
        objectState.m_savedAnimatorOpen = m_cAnimator.GetBool("bOpen");

        // save state state
        base.StoreState();

        return true;
    }

    public override void RestoreState(bool bForceRestore = false)
    {
        if (m_bDebugLogEnable)
        {
        }

        // forbids the door from resetting with level loads
        if (!bForceRestore && WillResetOnLevelLoad())
        {
            return;
        }

        // Queued states are dropped so a queued return from an activation cycle cannot run against
        // the restored state.
        ClearStateQueue();
        TrapDoorObjectState state = ObjectState as TrapDoorObjectState;
        // restore state info
        base.RestoreState(false);

        // restore trapdoor states
        m_eState = state.m_savedState;
        m_nPatternIndex = state.m_savedPatternIndex;
        m_triggered = state.m_savedTiggered;
        m_triggerTime = state.m_savedTriggerTime;
        m_activated = state.m_savedActivated;

        // colliders are disabled during most state machine actions
        // this restoration step is to make sure that the colliders are enabled/disabled as they were during saving
        if (state.m_savedCollidersEnabled)
        {
            enableCollision();
        }
        else
        {
            disableCollision();
        }

        // restores the trapdoor's animator to the open/closed state
        m_cAnimator.SetBool("bOpen", state.m_savedAnimatorOpen);

        if (m_bDebugLogEnable)
        {
        }
    }

    public override bool UpdateState()
    {
        return StoreState();
    }

    /// <summary>
    /// Each obstacle marker searches its spline for characters. A marker that finds none has its
    /// controller component destroyed, and any marker that finds one sets m_bObstacle.
    /// </summary>
    public override void Start()
    {
        if (m_cObstacleCheckMarkerLeft != null)
        {
            if (!m_cObstacleCheckMarkerLeft.Search(false, new BezierSplineGO.BezierSplineGOTypes[] { BezierSplineGO.BezierSplineGOTypes.character }))
            {
                UnityEngine.Object.Destroy(m_cObstacleCheckMarkerLeft);
            }
            else
            {
                m_bObstacle = true;
            }
        }
        if (m_cObstacleCheckMarkerRight != null)
        {
            if (!m_cObstacleCheckMarkerRight.Search(false, new BezierSplineGO.BezierSplineGOTypes[] { BezierSplineGO.BezierSplineGOTypes.character }))
            {
                UnityEngine.Object.Destroy(m_cObstacleCheckMarkerRight);
            }
            else
            {
                m_bObstacle = true;
            }
        }
        base.Start();
    }

    public override void OnDestroy()
    {
        m_lstTrapdoors.Remove(this);
        base.OnDestroy();
    }

    /// <summary>
    /// Entries are recorded only while open and without a duplicate check, so the same transform
    /// can appear more than once. The full list goes to App's trophy check after each entry, and
    /// the base handler also runs only while open.
    /// </summary>
    public override void OnTriggerEnter(Collider cCollider)
    {
        if (m_bOpen)
        {
            m_lstObjectsWhichFellIntoTrapdoor.Add(cCollider.transform);
            App.getInstance().CheckUnderNewManagementTrophy(m_lstObjectsWhichFellIntoTrapdoor);
            
            Character characterComponent = cCollider.GetComponent<Character>();
            if (characterComponent != null)
            {
                // Abe, Slig and MudokonSlave are the character types flagged as having fallen
                // through.
                if (characterComponent is Abe || characterComponent is Slig || characterComponent is MudokonSlave)
                {
                    characterComponent.m_bFellThroughTrapdoor = true;
                }
            }
            base.OnTriggerEnter(cCollider);
        }
    }

    public override void Update()
    {
        base.Update();
        // m_bOpen is rebuilt every frame from m_eState after the base update.
        switch (m_eState)
        {
            case States.Open:
            case States.Opening:
            case States.ActivatedOpen:
            case States.PatternOpen:
                m_bOpen = true;
                break;

            default:
                m_bOpen = false;
                break;
        }

        if (!m_bOpen)
        {
            if (m_lstObjectsWhichFellIntoTrapdoor.Count > 0)
            {
                m_lstObjectsWhichFellIntoTrapdoor.Clear();
            }
        }

        // This bookkeeping runs only with debug logging enabled.
        if (m_bDebugLogEnable && (((m_eLastState != m_eState) || (m_bLastOpen != m_bOpen))))
        {
            m_eLastState = m_eState;
            m_bLastOpen = m_bOpen;
        }
    }

    /// <summary>
    /// Starts the cargo lift doors close vibration event; the method below does the same for
    /// opening.
    /// </summary>
    public void StartCargoLiftDoorsCloseVibration()
    {
        App.DeviceVibration.StartVibrationEvent(DeviceVibration.VibrationEvents.CargoLiftDoorsClose);
    }

    public void StartCargoLiftDoorsOpenVibration()
    {
        App.DeviceVibration.StartVibrationEvent(DeviceVibration.VibrationEvents.CargoLiftDoorsOpen);
    }
}
