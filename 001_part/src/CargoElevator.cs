/*
 * Runs a cargo lift as a state machine whose Enter and Execute callbacks chain through flap
 * animations, trapdoor states and a timed rigidbody move. Leaving goes through ClearSlaves,
 * LiftFlaps, CloseDoors and MoveOut. Arriving is started by StartMoveIn and goes through MoveIn,
 * OpenDoors, LowerFlaps and Open. Each Enter callback copies its state into m_eState. FixedUpdate
 * reads m_eState to lerp the rigidbody between the start position and m_targetLocation while
 * m_travelTimer grows, and StoreState saves it with the timer. Start must run before StartMoveIn
 * or any trip, since it fills the door list, both end positions and the state table.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CargoElevator : JAWStateDriven
{
    /// <summary>
    /// Member names double as animator trigger parameter names. None and NumItems are bounds that
    /// Awake skips, so m_astrAnimatorFlags must hold exactly as many entries as the members between
    /// them, two here.
    /// </summary>
    public enum AnimatorFlag
    {
        None, 

        tLiftFlaps, 
        tLowerFlaps, 

        NumItems
    }

    /// <summary>
    /// Set in the inspector; Start maps each value to the state-machine state the lift begins in.
    /// </summary>
    public enum InitialStates
    {
        Open, 
        Closed, 
        MoveIn
    }
    [SerializeField]
    private Transform m_cMatchTargetPositionLeft;
    [SerializeField]
    private Transform m_cMatchTargetPositionRight;
    public Transform m_cMovePosition;
    public Transform m_cMoveButtonOffsetPosition;
    private Rigidbody cRigidBody;
    /// <summary>
    /// Box tested against Slig, Slog and Mudokon slave positions to decide who is inside the lift.
    /// </summary>
    public OOBB m_slaveCheck;
    public Trapdoor m_leftDoor;
    public Trapdoor m_rightDoor;
    /// <summary>
    /// Built in Start from whichever of the two doors are assigned. When neither is assigned it
    /// stays empty, and both door checks then report true at once.
    /// </summary>
    private List<Trapdoor> m_doors;
    public Transform m_targetLocation;
    /// <summary>
    /// Seconds for one trip; FixedUpdate divides the timer by it to get the travel fraction.
    /// </summary>
    public float m_travelTime;
    private float m_travelTimer;
    /// <summary>
    /// Scene position captured in Start; MoveIn ends here and MoveOut starts here.
    /// </summary>
    private Vector3 m_initialPosition;
    /// <summary>
    /// Read from m_targetLocation in Start and again in MoveOutEnter, so a moved target is picked
    /// up at each departure.
    /// </summary>
    private Vector3 m_travelPosition;
    public bool m_bExitRight;
    public CargoElevatorButtonTrigger m_cButtonTrigger;
    [SerializeField]
    private InitialStates m_eInitialState;
    /// <summary>
    /// Mirror of the current machine state, set by each Enter callback; FixedUpdate and the save
    /// snapshot read it.
    /// </summary>
    public CargoElevator.States m_eState;
    /// <summary>
    /// Filled in Awake with the trigger names and cleared before each new trigger is set.
    /// </summary>
    private string[] m_astrAnimatorFlags = new string[2];
    private bool m_bGoingDown = true;
    public bool m_bUsable = true;
    [SerializeField]
    public Transform m_floorCollision;

    /// <summary>
    /// Full-path hashes compared with m_cCurrentStateInfo.nameHash to tell when a flap animation
    /// has settled.
    /// </summary>
    private static int m_nIdleUpState = Animator.StringToHash("Base Layer.Idle Up");
    private static int m_nIdleDownState = Animator.StringToHash("Base Layer.Idle Down");

    /// <summary>
    /// Save snapshot holding the trip timer and the mirrored state on top of the base state-driven
    /// data.
    /// </summary>
    public class CargoElevatorObjectState : JAWStateDriven.StateDrivenObjectState
    {
        private const int nVersion = 0;

        public float m_savedTravelTimer;

        public CargoElevator.States m_eSavedState;

        public CargoElevatorObjectState()
        {
        }

        private CargoElevatorObjectState(CargoElevator.CargoElevatorObjectState state) : base(state)
        {
            this.m_savedTravelTimer = state.m_savedTravelTimer;
            this.m_eSavedState = state.m_eSavedState;
        }

        public override ScriptedObjectState Clone()
        {
            return new CargoElevator.CargoElevatorObjectState(this);
        }

        /// <summary>
        /// The same method reads or writes through ref arguments, so the field order here is the
        /// stored layout: version, timer, state, then the base data.
        /// </summary>
        public override void IO()
        {
            int nSerializedVersion = 0;
            IOStream.IO(ref nSerializedVersion);
            IOStream.IO(ref this.m_savedTravelTimer);
            IOStream.IOEnum<CargoElevator.States>(ref this.m_eSavedState);
            base.IO();
        }

        public override SaveLoad.ClassID GetClassID()
        {
            return SaveLoad.ClassID.CargoElevatorObjectState;
        }

    }
    public Transform MatchTargetPositionLeft
    {
        get
        {
            return this.m_cMatchTargetPositionLeft;
        }
        set
        {
            this.m_cMatchTargetPositionLeft = value;
        }
    }
    public Transform MatchTargetPositionRight
    {
        get
        {
            return this.m_cMatchTargetPositionRight;
        }
        set
        {
            this.m_cMatchTargetPositionRight = value;
        }
    }

    /// <summary>
    /// Moves the lift in physics steps only during MoveIn or MoveOut. While App.ShouldUpdateMotion
    /// is false the timer stops as well, so a pause lengthens the trip rather than skipping part of
    /// it.
    /// </summary>
    private void FixedUpdate()
    {
        if (!App.ShouldUpdateMotion)
        {
            return;
        }
        if (this.m_eState == CargoElevator.States.MoveIn)
        {
            this.m_travelTimer += Time.fixedDeltaTime;
            // The fraction is clamped to 0..1, so the lift stops exactly at the end point even
            // though the timer keeps growing. For example, with travelTime 2 and timer 2.5,
            // fTravelFraction is 1. A travelTime of 0 gives fTravelFraction equal to 1 once the
            // timer is positive.
            float fTravelFraction = Mathf.Clamp01(this.m_travelTimer / this.m_travelTime);
            // MoveIn runs from m_travelPosition back to m_initialPosition; the MoveOut branch
            // below runs the other way.
            this.cRigidBody.MovePosition(Vector3.Lerp(this.m_travelPosition, this.m_initialPosition, fTravelFraction));
        }
        else if (this.m_eState == CargoElevator.States.MoveOut)
        {
            this.m_travelTimer += Time.fixedDeltaTime;
            float fTravelFraction = Mathf.Clamp01(this.m_travelTimer / this.m_travelTime);
            this.cRigidBody.MovePosition(Vector3.Lerp(this.m_initialPosition, this.m_travelPosition, fTravelFraction));
        }
    }
    public InitialStates InitialState
    {
        get
        {
            return this.m_eInitialState;
        }
        set
        {
            this.m_eInitialState = value;
        }
    }

    private void ClearAnimatorFlags()
    {
        for (int i = 0; i < this.m_astrAnimatorFlags.Length; i++)
        {
            this.m_cAnimator.SetBool(this.m_astrAnimatorFlags[i], false);
        }
    }

    /// <summary>
    /// Clears the named flags, then fires the trigger whose parameter name equals the enum member's
    /// name.
    /// </summary>
    private void SetAnimatorFlag(AnimatorFlag eAnimatorFlag)
    {
        this.ClearAnimatorFlags();
        this.m_cAnimator.SetTrigger(eAnimatorFlag.ToString());
    }

    /// <summary>
    /// Aborts the departure by calling ExitCargoElevator on Abe as soon as one living,
    /// gameplay-active Slig or Slog stands inside m_slaveCheck. Sligs are checked before Slogs, and
    /// the first hit returns. Only when neither list has one inside does the lift enter
    /// ClearSlaves.
    /// </summary>
    public void StartExitLevel()
    {
        for (int i = 0; i < Slig.m_sligs.Count; i++)
        {
            if (!Slig.m_sligs[i].Dead && Slig.m_sligs[i].IsActiveInGameplay())
            {
                if (this.m_slaveCheck.Contains((Slig.m_sligs[i]).transform.position))
                {
                    App.abe.ExitCargoElevator();
                    return;
                }
            }
        }
        for (int j = 0; j < Slog.m_lstSlogs.Count; j++)
        {
            if (!Slog.m_lstSlogs[j].Dead && Slog.m_lstSlogs[j].IsActiveInGameplay())
            {
                if (this.m_slaveCheck.Contains((Slog.m_lstSlogs[j]).transform.position))
                {
                    App.abe.ExitCargoElevator();
                    return;
                }
            }
        }
        this.SetState(JAWStateMachine.SMStates.CargoElevatorClearSlaves, false, false);
    }

    /// <summary>
    /// Places Abe and the lift at the far end of the trip for an arrival. Abe is teleported to
    /// m_cMovePosition, then shifted by the trip vector and by the button offset. With initial
    /// (0,0,0), travel (0,-10,0), move point (2,1,0) and button offset (3,1,0), he ends at
    /// (3,-9,0). Relies on m_travelPosition having been set by Start or by the last MoveOutEnter.
    /// </summary>
    public void StartMoveIn()
    {
        Abe abe = App.abe;
        abe.Teleport(this.m_cMovePosition, true, true, true);
        // Range is tested while Abe is still at m_cMovePosition, before the shifts below move him
        // with the lift.
        this.m_cButtonTrigger.CheckAbeInRange();
        abe.Ground();
        abe.transform.position += this.m_travelPosition - this.m_initialPosition;
        abe.transform.position += this.m_cMoveButtonOffsetPosition.position - this.m_cMovePosition.position;
        abe.SmartSplineController.PositioningOffSpline = true;
        abe.CargoElevatorTransform = base.transform;
        abe.ReInitStateMachine(JAWStateMachine.SMStates.AbeCargoElevatorReturn);
        this.ReInitStateMachine(JAWStateMachine.SMStates.CargoElevatorMoveIn);
        // Both the transform and the rigidbody are placed at the travel end, so the first MoveIn
        // FixedUpdate lerps from there and not from the old rigidbody position.
        base.transform.position = this.m_travelPosition;
        cRigidBody.position = m_travelPosition;
        // Hands Abe the floor collider and its current position as the lift surface he stands on.
        abe.m_cLiftHitTransform = m_floorCollision;
        abe.mLastLiftPosition = m_floorCollision.position;
    }

    private void OpenDoors()
    {
        foreach (Trapdoor cDoor in this.m_doors)
        {
            cDoor.TrapdoorOpen();
        }
    }

    private void CloseDoors()
    {
        foreach (Trapdoor cDoor in this.m_doors)
        {
            cDoor.TrapdoorClose();
        }
    }

    private void ResetDoorsOpen()
    {
        foreach (Trapdoor cDoor in this.m_doors)
        {
            cDoor.ResetOpen();
        }
    }

    private void ResetDoorsClosed()
    {
        foreach (Trapdoor cDoor in this.m_doors)
        {
            cDoor.ResetClosed();
        }
    }

    /// <summary>
    /// True only when every listed door is in Trapdoor.States.Open, and also true for an empty
    /// list. The loop does not stop early, but the result is the same.
    /// </summary>
    public bool AreDoorsOpen()
    {
        bool result = true;
        foreach (Trapdoor cDoor in this.m_doors)
        {
            if (cDoor.m_eState != Trapdoor.States.Open)
            {
                result = false;
            }
        }
        return result;
    }

    /// <summary>
    /// Same rule as AreDoorsOpen, using the Closed state.
    /// </summary>
    public bool AreDoorsClosed()
    {
        bool result = true;
        foreach (Trapdoor cDoor in this.m_doors)
        {
            if (cDoor.m_eState != Trapdoor.States.Closed)
            {
                result = false;
            }
        }
        return result;
    }

    /// <summary>
    /// Collects the AnimatorFlag names other than None and NumItems into m_astrAnimatorFlags in
    /// enum order: tLiftFlaps, then tLowerFlaps. Adding a flag without enlarging the array would
    /// throw IndexOutOfRangeException here.
    /// </summary>
    private void Awake()
    {
        int nFlagIndex = 0;
        string[] astrEnumNames = Enum.GetNames(typeof(AnimatorFlag));
        for (int i = 0; i < astrEnumNames.Length; i++)
        {
            string strFlagName = astrEnumNames[i];
            if (strFlagName != CargoElevator.AnimatorFlag.None.ToString() && strFlagName != CargoElevator.AnimatorFlag.NumItems.ToString())
            {
                this.m_astrAnimatorFlags[nFlagIndex] = strFlagName;
                nFlagIndex++;
            }
        }
        this.cRigidBody = base.GetComponent<Rigidbody>();
        base.Awake();
    }

    public override void Start()
    {
        // Both end points are fixed from the scene here, so the lift must start at its resting
        // spot.
        this.m_initialPosition = base.transform.position;
        this.m_travelPosition = this.m_targetLocation.position;
        this.m_doors = new List<Trapdoor>();
        if (this.m_leftDoor != null)
        {
            this.m_doors.Add(this.m_leftDoor);
        }
        if (this.m_rightDoor != null)
        {
            this.m_doors.Add(this.m_rightDoor);
        }
        // Each machine state gets Enter, Execute and Exit callbacks. Transitions out of these
        // states are made by the Execute callbacks through SetState. Open and Closed have none and
        // wait for StartExitLevel or StartMoveIn.
        Dictionary<JAWStateMachine.SMStates, JAWState> dictionary = new Dictionary<JAWStateMachine.SMStates, JAWState>(MyStateMachineComparer.Instance);
        dictionary.Add(JAWStateMachine.SMStates.CargoElevatorClearSlaves, new JAWState(new Action(this.ClearSlavesEnter), new Action(this.ClearSlavesExecute), new Action(this.ClearSlavesExit)));
        dictionary.Add(JAWStateMachine.SMStates.CargoElevatorOpen, new JAWState(new Action(this.OpenEnter), new Action(this.OpenExecute), new Action(this.OpenExit)));
        dictionary.Add(JAWStateMachine.SMStates.CargoElevatorOpenDoors, new JAWState(new Action(this.OpenDoorsEnter), new Action(this.OpenDoorsExecute), new Action(this.OpenDoorsExit)));
        dictionary.Add(JAWStateMachine.SMStates.CargoElevatorClosed, new JAWState(new Action(this.ClosedEnter), new Action(this.ClosedExecute), new Action(this.ClosedExit)));
        dictionary.Add(JAWStateMachine.SMStates.CargoElevatorCloseDoors, new JAWState(new Action(this.CloseDoorsEnter), new Action(this.CloseDoorsExecute), new Action(this.CloseDoorsExit)));
        dictionary.Add(JAWStateMachine.SMStates.CargoElevatorLiftFlaps, new JAWState(new Action(this.LiftFlapsEnter), new Action(this.LiftFlapsExecute), new Action(this.LiftFlapsExit)));
        dictionary.Add(JAWStateMachine.SMStates.CargoElevatorLowerFlaps, new JAWState(new Action(this.LowerFlapsEnter), new Action(this.LowerFlapsExecute), new Action(this.LowerFlapsExit)));
        dictionary.Add(JAWStateMachine.SMStates.CargoElevatorMoveIn, new JAWState(new Action(this.MoveInEnter), new Action(this.MoveInExecute), new Action(this.MoveInExit)));
        dictionary.Add(JAWStateMachine.SMStates.CargoElevatorMoveOut, new JAWState(new Action(this.MoveOutEnter), new Action(this.MoveOutExecute), new Action(this.MoveOutExit)));
        Dictionary<JAWStateMachine.SMStates, JAWState> states = dictionary;
        // Open and Closed snap the flaps and doors to their end pose, while MoveIn starts an
        // arrival trip from m_travelPosition.
        switch (this.m_eInitialState)
        {
            case InitialStates.Open:
                this.Init(states, JAWStateMachine.SMStates.CargoElevatorOpen);
                break;
            case InitialStates.Closed:
                this.Init(states, JAWStateMachine.SMStates.CargoElevatorClosed);
                break;
            case InitialStates.MoveIn:
                this.Init(states, JAWStateMachine.SMStates.CargoElevatorMoveIn);
                break;
        }
        base.Start();
    }

    protected void StartCargoLiftInMotionVibration()
    {
        App.DeviceVibration.StartVibrationEvent(DeviceVibration.VibrationEvents.CargoLiftInMotion);
    }

    protected void StartCargoLiftFlapsCloseVibration()
    {
        App.DeviceVibration.StartVibrationEvent(DeviceVibration.VibrationEvents.CargoLiftFlapsClose);
    }

    protected void StartCargoLiftFlapsOpenVibration()
    {
        App.DeviceVibration.StartVibrationEvent(DeviceVibration.VibrationEvents.CargoLiftFlapsOpen);
    }

    /// <summary>
    /// Replaces ObjectState with a new snapshot on each call, then lets the base add its own data.
    /// </summary>
    public override bool StoreState()
    {
        this.ObjectState = new CargoElevator.CargoElevatorObjectState();
        CargoElevator.CargoElevatorObjectState cargoElevatorObjectState = this.ObjectState as CargoElevator.CargoElevatorObjectState;
        cargoElevatorObjectState.m_savedTravelTimer = this.m_travelTimer;
        cargoElevatorObjectState.m_eSavedState = this.m_eState;
        base.StoreState();
        return true;
    }

    /// <summary>
    /// Returns without change when the object resets on level load (unless forced) or when the save
    /// was taken on entering the level. Otherwise it puts back the timer and the mirrored state
    /// before the base restore.
    /// </summary>
    public override void RestoreState(bool bForceRestore = false)
    {
        if (!bForceRestore && this.WillResetOnLevelLoad())
        {
            return;
        }
        if (App.getInstance().m_saveload.SaveGameType == SaveLoad.eSaveGameType.eEnterLevel)
        {
            return;
        }
        CargoElevator.CargoElevatorObjectState cargoElevatorObjectState = this.ObjectState as CargoElevator.CargoElevatorObjectState;
        this.m_travelTimer = cargoElevatorObjectState.m_savedTravelTimer;
        this.m_eState = cargoElevatorObjectState.m_eSavedState;
        base.RestoreState(false);
    }

    /// <summary>
    /// Refreshing the saved state is done as a full re-store.
    /// </summary>
    public override bool UpdateState()
    {
        return this.StoreState();
    }

    private void ClearSlavesEnter()
    {
        this.m_eState = CargoElevator.States.ClearSlaves;
    }

    /// <summary>
    /// Orders each Mudokon slave inside the box to evacuate, skipping ones already in
    /// ElevatorEvacuate so the order isn't reissued. The lift waits in this state until a pass
    /// finds nobody inside, then lifts the flaps.
    /// </summary>
    private void ClearSlavesExecute()
    {
        bool bSlaveInside = false;
        foreach (MudokonSlave cSlave in MudokonSlave.m_lstMudokonSlaves)
        {
            if (this.m_slaveCheck.Contains(cSlave.transform.position))
            {
                bSlaveInside = true;
                if (cSlave.State != Character.States.ElevatorEvacuate)
                {
                    cSlave.EvacuateElevator(this);
                }
            }
        }
        if (!bSlaveInside)
        {
            this.SetState(JAWStateMachine.SMStates.CargoElevatorLiftFlaps, false, false);
        }
    }

    private void ClearSlavesExit()
    {
    }

    private void CloseDoorsEnter()
    {
        this.m_eState = CargoElevator.States.CloseDoors;
        this.CloseDoors();
    }

    /// <summary>
    /// Waits for every door to reach Closed before the trip starts.
    /// </summary>
    private void CloseDoorsExecute()
    {
        if (this.AreDoorsClosed())
        {
            this.SetState(JAWStateMachine.SMStates.CargoElevatorMoveOut, false, false);
        }
    }

    private void CloseDoorsExit()
    {
    }

    /// <summary>
    /// Resets the doors to closed and jumps the animator straight to Idle Up with a zero-length
    /// cross-fade, so no closing motion plays.
    /// </summary>
    private void ClosedEnter()
    {
        this.m_eState = CargoElevator.States.Closed;
        this.ResetDoorsClosed();
        this.m_cAnimator.CrossFade("Idle Up", 0f);
    }

    private void ClosedExecute()
    {
    }

    private void ClosedExit()
    {
    }

    private void LiftFlapsEnter()
    {
        this.m_eState = CargoElevator.States.LiftFlaps;
        this.SetAnimatorFlag(AnimatorFlag.tLiftFlaps);
    }

    /// <summary>
    /// Leaves only once the animator sits in Idle Up and is not blending on layer 0, meaning the
    /// lift animation has finished.
    /// </summary>
    private void LiftFlapsExecute()
    {
        if (this.m_cCurrentStateInfo.nameHash == CargoElevator.m_nIdleUpState && !this.m_cAnimator.IsInTransition(0))
        {
            this.SetState(JAWStateMachine.SMStates.CargoElevatorCloseDoors, false, false);
        }
    }

    private void LiftFlapsExit()
    {
    }

    private void LowerFlapsEnter()
    {
        this.m_eState = CargoElevator.States.LowerFlaps;
        this.SetAnimatorFlag(AnimatorFlag.tLowerFlaps);
    }

    /// <summary>
    /// Same wait as LiftFlapsExecute but for Idle Down, after which the lift rests in Open.
    /// </summary>
    private void LowerFlapsExecute()
    {
        if (this.m_cCurrentStateInfo.nameHash == CargoElevator.m_nIdleDownState && !this.m_cAnimator.IsInTransition(0))
        {
            this.SetState(JAWStateMachine.SMStates.CargoElevatorOpen, false, false);
        }
    }

    private void LowerFlapsExit()
    {
    }

    /// <summary>
    /// Restarts the trip timer and snaps to m_travelPosition. The doors are reset closed, not
    /// animated, at the start of an arrival.
    /// </summary>
    private void MoveInEnter()
    {
        this.m_eState = CargoElevator.States.MoveIn;
        this.m_cAnimator.CrossFade("Idle Up", 0f);
        this.m_travelTimer = 0f;
        base.transform.position = this.m_travelPosition;
        AkSoundEngine.PostEvent("Play_RF_cargo_elevator_loop_enter", base.gameObject);
        ScriptedEvent cScriptedEvent = base.GetComponent<ScriptedEvent>();
        cScriptedEvent.Input(ScriptedEvent.ScriptedEventMethod.CargoElevatorStartMovingIn, ScriptedEvent.ScriptedEventMask.Abe);
        this.ResetDoorsClosed();
        this.StartCargoLiftInMotionVibration();
    }

    private void MoveInExecute()
    {
        // Strictly greater, so the last FixedUpdate has already placed the lift at fTravelFraction
        // equal to 1 before the doors open.
        if (this.m_travelTimer > this.m_travelTime)
        {
            ScriptedEvent cScriptedEvent = base.GetComponent<ScriptedEvent>();
            cScriptedEvent.Input(ScriptedEvent.ScriptedEventMethod.CargoElevatorReachedInitialPosition, ScriptedEvent.ScriptedEventMask.Abe);
            // The transform is set to the exact start point before the doors begin opening.
            base.transform.position = this.m_initialPosition;
            this.SetState(JAWStateMachine.SMStates.CargoElevatorOpenDoors, false, false);
        }
    }

    private void MoveInExit()
    {
        AkSoundEngine.PostEvent("Stop_RF_cargo_elevator_loop", base.gameObject);
    }

    /// <summary>
    /// Re-reads the target at each departure and picks the up or down sound by comparing heights.
    /// For example, a target at y 5 with the start at y 0 plays the up cue.
    /// </summary>
    private void MoveOutEnter()
    {
        this.m_eState = CargoElevator.States.MoveOut;
        this.m_travelTimer = 0f;
        this.m_travelPosition = this.m_targetLocation.position;
        if (this.m_travelPosition.y > this.m_initialPosition.y)
        {
            AkSoundEngine.PostEvent("Play_camera_rf_cargolift_up_z1_p3", base.gameObject);
        }
        else
        {
            AkSoundEngine.PostEvent("Play_camera_rf_cargolift_down_z1_p2", base.gameObject);
        }
        AkSoundEngine.PostEvent("Play_RF_cargo_elevator_loop", base.gameObject);
        ScriptedEvent cScriptedEvent = base.GetComponent<ScriptedEvent>();
        cScriptedEvent.Input(ScriptedEvent.ScriptedEventMethod.CargoElevatorStartMovingOut, ScriptedEvent.ScriptedEventMask.Abe);
        this.StartCargoLiftInMotionVibration();
    }

    /// <summary>
    /// There is no transition here. Once the timer passes m_travelTime the lift stays in MoveOut,
    /// held at the target by the clamp in FixedUpdate, and this event is sent on each later run.
    /// </summary>
    private void MoveOutExecute()
    {
        if (this.m_travelTimer > this.m_travelTime)
        {
            ScriptedEvent cScriptedEvent = base.GetComponent<ScriptedEvent>();
            cScriptedEvent.Input(ScriptedEvent.ScriptedEventMethod.CargoElevatorReachedTarget, ScriptedEvent.ScriptedEventMask.Abe);
        }
    }

    private void MoveOutExit()
    {
    }

    private void OpenEnter()
    {
        this.m_eState = CargoElevator.States.Open;
        this.ResetDoorsOpen();
        this.m_cAnimator.CrossFade("Idle Down", 0f);
    }

    private void OpenExecute()
    {
    }

    private void OpenExit()
    {
    }

    private void OpenDoorsEnter()
    {
        this.m_eState = CargoElevator.States.OpenDoors;
        this.OpenDoors();
    }

    /// <summary>
    /// Waits for every door to reach Open before lowering the flaps.
    /// </summary>
    private void OpenDoorsExecute()
    {
        if (this.AreDoorsOpen())
        {
            this.SetState(JAWStateMachine.SMStates.CargoElevatorLowerFlaps, false, false);
        }
    }

    private void OpenDoorsExit()
    {
    }

    /// <summary>
    /// Mirror of the machine states; MoveIn and MoveOut are the only two that FixedUpdate acts on.
    /// </summary>
    public enum States
    {
        Open, 
        Closed, 
        ClearSlaves, 
        LiftFlaps, 
        CloseDoors, 
        LowerFlaps, 
        OpenDoors, 
        MoveOut, 
        MoveIn
    }
}
