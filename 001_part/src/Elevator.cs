/*
 * Wraps the LiftController on the same object as a state-driven lift. Callers and scripted events
 * ask it to move, toggle or stop the lift or query its position, and it passes these on to the
 * controller. Awake adds the lift to a static registry and builds a PassengerMarkerInfo with its
 * own spline controller for each assigned passenger marker; GetPassengerMarkerInfo then hands
 * these slots out. SetLiftTravelState turns the travel direction into pulley wheel spin, rope UV
 * scroll and the animator's bOpen flag. StoreState and RestoreState copy marker occupancy,
 * controller state, travel state, pulley rotator and door flag to and from a LiftObjectState,
 * whose IO streams them in a fixed order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Guarantees the LiftController that Awake fetches, which the movement and query methods then use
/// without a null check.
/// </summary>
[RequireComponent(typeof(LiftController))]
public class Elevator : JAWStateDriven
{
    public enum Types // your custom enumeration
    {
        Electric,
        Pulley
    };

    public enum liftTravelState // your custom enumeration
    {
        Up,
        Down,
        Stop
    };

    [SerializeField]
    private AvatarTarget m_eAvatarTarget;

    [SerializeField]
    private Transform m_cButtonIK;

    public Transform m_cSligButtonIK;

    [SerializeField]
    private Transform m_cMatchTargetPositionLeft;

    [SerializeField]
    private Transform m_cMatchTargetPositionRight;

    public Transform m_cSligMatchTargetPositionLeft;

    public Transform m_cSligMatchTargetPositionRight;

    /// <summary>
    /// One standing slot for an NPC on the lift. m_iMarkerNumber is the index in
    /// m_acPassengerMarkers, so it can differ from the slot's position in m_lstPassengerMarkerInfo
    /// when earlier array entries are null.
    /// </summary>
    public class PassengerMarkerInfo
    {
        public Transform m_cPassengerMarker = null;
        public BezierSplineGOController m_cController = null;
        public bool m_bOccupied = false;
        public Elevator m_cElevator = null;
        public int m_iMarkerNumber = -1;

        public PassengerMarkerInfo()
        {

        }

        public PassengerMarkerInfo(Transform cPassengerMarker, BezierSplineGOController cController, Elevator cElevator, int iMarkerNumber)
        {
            m_cPassengerMarker = cPassengerMarker;
            m_cController = cController;
            m_bOccupied = false;
            m_iMarkerNumber = iMarkerNumber;
            m_cElevator = cElevator;
        }

    }

    /// <summary>
    /// Defaults to Stop. SetLiftTravelState writes it and updates the visuals, while RestoreState
    /// writes it directly.
    /// </summary>
    public liftTravelState m_eTravelState = Elevator.liftTravelState.Stop;

    // Savable information
    public class LiftObjectState : JAWStateDriven.StateDrivenObjectState
    {
        private const Int32 nVersion = 0;
        /// <summary>
        /// Sized to nNumPassengerMarkers (4) however many markers are assigned; StoreState fills
        /// entries by position in m_lstPassengerMarkerInfo.
        /// </summary>
        public bool[] m_savedPassengerMarkersOccupied = new bool[Elevator.nNumPassengerMarkers];
        public LiftControllerState m_savedLiftControllerState;
        public Elevator.liftTravelState m_savedTravelState;
        public RotatorState m_savedRotatorState;
        public Boolean m_savedAnimatorOpen;

        public LiftObjectState()
        {

        }

        /// <summary>
        /// Used by Clone. The occupancy array is a reference type, so the clone shares the same
        /// array instead of getting its own copy.
        /// </summary>
        private LiftObjectState(LiftObjectState state)
            : base(state)
        {
            m_savedPassengerMarkersOccupied = state.m_savedPassengerMarkersOccupied;
            m_savedLiftControllerState = state.m_savedLiftControllerState;
            m_savedTravelState = state.m_savedTravelState;
            m_savedRotatorState = state.m_savedRotatorState;
            m_savedAnimatorOpen = state.m_savedAnimatorOpen;
        }

        public override ScriptedObjectState Clone() { return new LiftObjectState(this); }

        //IIO Methods
        public override void IO()
        {
            // Streams the version first, then each field in a fixed order, then the base state;
            // reading and writing depend on this order matching exactly.
            Int32 nSavedVersion = nVersion;
            IOStream.IO(ref nSavedVersion);
            IOStream.IO(ref m_savedPassengerMarkersOccupied);
            App.SaveLoadSystem.IOLiftControllerState(ref m_savedLiftControllerState);
            IOStream.IOEnum<Elevator.liftTravelState>(ref m_savedTravelState);
            App.SaveLoadSystem.IORotatorState(ref m_savedRotatorState);
            IOStream.IO(ref m_savedAnimatorOpen);
            base.IO();
        }

        public override SaveLoad.ClassID GetClassID() { return SaveLoad.ClassID.LiftObjectState; }
        //IIO Methods
    }




    /// <summary>
    /// Set in the inspector; Awake skips null entries, so only assigned markers become passenger
    /// slots.
    /// </summary>
    public Transform[] m_acPassengerMarkers = new Transform[Elevator.nNumPassengerMarkers];

    public const int nNumPassengerMarkers = 4;

    public List<PassengerMarkerInfo> m_lstPassengerMarkerInfo = new List<PassengerMarkerInfo>(nNumPassengerMarkers);

    /// <summary>
    /// Registry of live lifts: Awake adds each instance and OnDestroy removes it.
    /// </summary>
    public static List<Elevator> m_lstElevators = new List<Elevator>(16);

    [SerializeField]
    private Types m_eType;

    private LiftController m_cLiftController = null;

    public Transform m_cFloorCollider = null;

    public BezierSplineGOController m_cCharacterSplineMarker = null;

    public Rotator m_cPulleyWheelRotator = null;

    public float m_fPulleyWheelRotationMultiplier;

    public UVManipulator m_cRopeUVScroller = null;

    public float m_fRopeUVScrollerMultiplier;

    public Boolean m_bFaceLeftAtTop = false;
    public Boolean m_bFaceLeftAtBottom = false;

    #region Properties
    public AvatarTarget AvatarTarget
    {
        get { return m_eAvatarTarget; }
        set { m_eAvatarTarget = value; }
    }

    public Transform ButtonIK
    {
        get { return m_cButtonIK; }
        set { m_cButtonIK = value; }
    }

    public Transform MatchTargetPositionLeft
    {
        get { return m_cMatchTargetPositionLeft; }
        set { m_cMatchTargetPositionLeft = value; }
    }

    public Transform MatchTargetPositionRight
    {
        get { return m_cMatchTargetPositionRight; }
        set { m_cMatchTargetPositionRight = value; }
    }

    public Types Type
    {
        get { return m_eType; }
        set { m_eType = value; }
    }
    #endregion

    public override void Awake()
    {
        m_lstElevators.Add(this);

        base.Awake();

        m_cLiftController = transform.GetComponent<LiftController>();

        // Example: markers [A, null, B, null] give two infos, A with number 0 and B with number 2,
        // at list positions 0 and 1.
        for (int i = 0; i < m_acPassengerMarkers.Length; i++)
        {
            if (m_acPassengerMarkers[i] != null)
            {
                // Each assigned marker gets a new spline controller typed NPC;
                // AttachPassengerMarkers later calls Search on these controllers.
                BezierSplineGOController cNewController = m_acPassengerMarkers[i].gameObject.AddComponent<BezierSplineGOController>();
                cNewController.Type = BezierSplineGO.BezierSplineGOTypes.NPC;
                m_lstPassengerMarkerInfo.Add(new PassengerMarkerInfo(m_acPassengerMarkers[i], cNewController, this, i));
            }
        }

    }

    public void AttachCharacterMarker()
    {
        if (m_cCharacterSplineMarker != null)
        {
            m_cCharacterSplineMarker.Search();
        }
    }

    public void AttachPassengerMarkers()
    {
        for (int i = 0; i < m_lstPassengerMarkerInfo.Count; i++)
        {
            m_lstPassengerMarkerInfo[i].m_cController.Search(false, BezierSplineGO.BezierSplineGOTypes.character);
        }
    }

    /// <summary>
    /// First-fit allocation: marks the first free slot occupied and returns it through the ref
    /// argument. Returns false and leaves the argument untouched when every slot is taken or there
    /// are none. Within this class, only RestoreState sets m_bOccupied back.
    /// </summary>
    public bool GetPassengerMarkerInfo(ref PassengerMarkerInfo cPassengerMarkerInfo)
    {
        for (int i = 0; i < m_lstPassengerMarkerInfo.Count; i++)
        {
            if (!m_lstPassengerMarkerInfo[i].m_bOccupied)
            {
                m_lstPassengerMarkerInfo[i].m_bOccupied = true;
                cPassengerMarkerInfo = m_lstPassengerMarkerInfo[i];
                return true;
            }
        }
        return false;
    }

    public override void Start()
    {
        // Installs a single ElevatorIdle state with empty callbacks before the base Start runs.
        Init(
            new Dictionary<JAWStateMachine.SMStates, JAWState>(MyStateMachineComparer.Instance)
            {
                {
                JAWStateMachine.SMStates.ElevatorIdle,
                    new JAWState(
                        IdleEnter,
                        IdleExecute,
                        IdleExit)
                },
            }, JAWStateMachine.SMStates.ElevatorIdle);

        base.Start();
    }

    public override void OnDestroy()
    {
        m_lstElevators.Remove(this);

        base.OnDestroy();
    }

    /// <summary>
    /// The first payload byte is the target level. Sounds play only when the lift is not already at
    /// that level: Electric plays the lever sound; Pulley plays the call loop, plus the native
    /// lever sound outside RuptureFarms. Level is assigned in every case; for example, Level 1 with
    /// byte 0 plays the sound and sets Level to 0, while byte 1 plays nothing but still assigns.
    /// </summary>
    public void ElevatorMoveToStation(List<Byte> lstBytes)
    {
        m_cLiftController.m_bSummoned = true;

        if (m_cLiftController.Level != (int)lstBytes[0])
        {
            if (m_eType == Types.Electric)
            {
                AkSoundEngine.PostEvent("Play_mechanical_lever_activate", gameObject);
            }
            else
            {
                AkSoundEngine.PostEvent("Play_pulley_call_loop", gameObject);
                if (!App.getInstance().InRuptureFarms())
                {
                    AkSoundEngine.PostEvent("Play_native_lever_activate", gameObject);
                }
            }
        }

        m_cLiftController.Level = lstBytes[0];
    }

    /// <summary>
    /// Uses two payload bytes a and b. If the lift is at a or heading to a, it goes to b; else if
    /// it is at b or heading to b, it goes to a; otherwise nothing changes. The a test comes first,
    /// so [0,2] with Level 0 and DestinationLevel 2 goes to 2.
    /// </summary>
    public void ElevatorToggleStation(List<Byte> lstBytes)
    {
        if (m_cLiftController.Level == lstBytes[0] || m_cLiftController.DestinationLevel == lstBytes[0])
        {
            m_cLiftController.Level = lstBytes[1];
        }
        else if (m_cLiftController.Level == lstBytes[1] || m_cLiftController.DestinationLevel == lstBytes[1])
        {
            m_cLiftController.Level = lstBytes[0];
        }
    }

    public void GoUp()
    {
        m_cLiftController.Up();
    }

    public void GoDown()
    {
        m_cLiftController.Down();
    }

    public void Stop(bool bForceStop = false)
    {
        m_cLiftController.Stop(bForceStop);
    }

    public bool IsInTopTerminal()
    {
        return m_cLiftController.InTopTerminal;
    }

    public bool IsInBottomTerminal()
    {
        return m_cLiftController.InBottomTerminal;
    }

    public bool IsInStation()
    {
        return m_cLiftController.InStation;
    }

    public bool IsSnappingToStation()
    {
        return m_cLiftController.SnappingToStation;
    }

    public bool IsMoving()
    {
        return m_cLiftController.Moving;
    }

    public int NumStations()
    {
        return m_cLiftController.m_nNumStations;
    }

    /// <summary>
    /// Up uses the positive multiplier, Down its negation and Stop zero. With
    /// m_fPulleyWheelRotationMultiplier 2, the wheel gets 2, -2 or 0; the rope scroller follows the
    /// same rule with its own multiplier.
    /// </summary>
    public void SetLiftTravelState(liftTravelState state)
    {
        m_eTravelState = state;

        if (m_cPulleyWheelRotator != null)
        {
            switch (m_eTravelState)
            {
                case liftTravelState.Up:
                    m_cPulleyWheelRotator.m_fRotationMultiplier = m_fPulleyWheelRotationMultiplier;
                    break;
                case liftTravelState.Down:
                    m_cPulleyWheelRotator.m_fRotationMultiplier = -m_fPulleyWheelRotationMultiplier;
                    break;
                case liftTravelState.Stop:
                    m_cPulleyWheelRotator.m_fRotationMultiplier = 0.0f;
                    break;
            }
        }

        if (m_cRopeUVScroller != null)
        {
            switch (m_eTravelState)
            {
                case liftTravelState.Up:
                    m_cRopeUVScroller.m_fScrollMultiplier = m_fRopeUVScrollerMultiplier;
                    break;
                case liftTravelState.Down:
                    m_cRopeUVScroller.m_fScrollMultiplier = -m_fRopeUVScrollerMultiplier;
                    break;
                case liftTravelState.Stop:
                    m_cRopeUVScroller.m_fScrollMultiplier = 0.0f;
                    break;
            }
        }


        // Opens the lift (bOpen true) while it travels in either direction and closes it on Stop;
        // the GetBool checks skip setting a value that is already in place.
        if (Animator != null && Animator.runtimeAnimatorController != null) // no animator set for some pulley lifts
        {
            switch (m_eTravelState)
            {
                case liftTravelState.Up:
                case liftTravelState.Down:
                    // open the elevator if it isn't open
                    if (!Animator.GetBool("bOpen"))
                    {
                        Animator.SetBool("bOpen", true);
                    }
                    break;
                case liftTravelState.Stop:
                    // close the elevator if it is open
                    if (Animator.GetBool("bOpen"))
                    {
                        Animator.SetBool("bOpen", false);
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Assumes two levels, 0 and 1: from the top terminal it goes to 0, and from anywhere else,
    /// including mid-shaft, it goes to 1.
    /// </summary>
    public void MoveToOtherStation()
    {
        if (IsInTopTerminal())
        {
            m_cLiftController.Level = 0;
        }
        else
        {
            m_cLiftController.Level = 1;
        }
    }

    public void ElevatorEnterStation()
    {
    }

    #region Save/Load
    /// <summary>
    /// Replaces ObjectState with a new snapshot on each call. When the lift has no pulley rotator
    /// or animator, the rotator state and door flag keep their default values.
    /// </summary>
    public override bool StoreState()
    {
        ObjectState = new LiftObjectState();
        LiftObjectState cObjectState = ObjectState as LiftObjectState;

        for (int i = 0; i < m_lstPassengerMarkerInfo.Count; i++)
        {
            // Indexed by list position i, not by m_iMarkerNumber, which matches how RestoreState
            // reads it back.
            cObjectState.m_savedPassengerMarkersOccupied[i] = m_lstPassengerMarkerInfo[i].m_bOccupied;
        }

        cObjectState.m_savedLiftControllerState = Savable.SaveLiftControllerState(m_cLiftController);

        cObjectState.m_savedTravelState = m_eTravelState;

        if (m_cPulleyWheelRotator != null)
        {
            cObjectState.m_savedRotatorState = Savable.SaveRotatorState(m_cPulleyWheelRotator);
        }

        if (Animator != null && Animator.runtimeAnimatorController != null) // no animator set for some pulley lifts
        {
            cObjectState.m_savedAnimatorOpen = Animator.GetBool("bOpen");
        }

        base.StoreState();

        return true;
    }

    /// <summary>
    /// Unless forced, returns early when the object resets on level load. Otherwise it restores
    /// occupancy, then the base state, then the controller, then the marker attachment, travel
    /// state, rotator and door flag.
    /// </summary>
    public override void RestoreState(bool bForceRestore = false)
    {
        if (!bForceRestore && WillResetOnLevelLoad())
            return;

        // Depends on ObjectState having been set by StoreState as a LiftObjectState; the as cast
        // gives null for any other type.
        LiftObjectState cObjectState = ObjectState as LiftObjectState;

        for (int i = 0; i < m_lstPassengerMarkerInfo.Count; i++)
        {
            m_lstPassengerMarkerInfo[i].m_bOccupied = cObjectState.m_savedPassengerMarkersOccupied[i];
        }

        base.RestoreState(false);

        // we have to restore the lift controller jump pads, then disable them, so the user doesn't jump off when skipping levels
        m_cLiftController.EnableJumpPads();
        // The controller restore runs between EnableJumpPads and DisableJumpPads, so the pads are
        // left disabled after loading.
        Savable.RestoreLiftControllerState(cObjectState.m_savedLiftControllerState, ref m_cLiftController);
        m_cLiftController.DisableJumpPads();

        // Passenger and character markers are reattached only when the restored lift is in a
        // station.
        if (m_cLiftController.InStation)
        {
            AttachCharacterMarker();
            AttachPassengerMarkers();
        }

        // Assigned directly rather than through SetLiftTravelState. The pulley wheel comes from
        // its own saved rotator state, and the rope scroll multiplier is not recomputed here.
        m_eTravelState = cObjectState.m_savedTravelState;

        if (m_cPulleyWheelRotator != null)
        {
            Savable.RestoreRotatorState(cObjectState.m_savedRotatorState, ref m_cPulleyWheelRotator);
        }

        if (Animator != null && Animator.runtimeAnimatorController != null) // no animator set for some pulley lifts
        {
            Animator.SetBool("bOpen", cObjectState.m_savedAnimatorOpen);
        }
    }

    /// <summary>
    /// Refreshing the saved state is the same as taking a new snapshot.
    /// </summary>
    public override bool UpdateState()
    {
        return StoreState();
    }
    #endregion

    void IdleEnter()
    {

    }

    void IdleExecute()
    {

    }

    void IdleExit()
    {

    }
}
