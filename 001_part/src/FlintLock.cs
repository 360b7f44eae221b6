/*
 * Runs a flint lock as a two-state machine, idle then activated, built in Start with idle as the
 * starting state. A call to FlintLockActivated moves it to the activated state. That state's enter
 * handler fires the animator's "on" trigger and marks the inspector-chosen trial as done in one of
 * two global progress lists on App. When that trial was newly done, it also sets App's trial
 * success level from how much of that list is complete. The nested object-state class carries both
 * particle systems, the fire light's enabled flag and the on flag through StoreState, IO and
 * RestoreState.
 */
using System.Collections.Generic;

[UnityEngine.AddComponentMenu("Scripts/Mechanical/FlintLock/FlintLock")]
public class FlintLock : JAWStateDriven
{
    [UnityEngine.SerializeField]
    private Trial m_trial;
    /// <summary>
    /// Each para value maps in order to indices 0 to 5 of m_lstParaHubTrials, and each scrab value
    /// to indices 0 to 7 of m_lstScrabHubTrials. Unity serializes the field as the enum's integer,
    /// so inserting or reordering values changes which trial existing scenes point at.
    /// </summary>
    public enum Trial
    {
        paraTrial1,
        paraTrial2,
        paraTrial3,
        paraTrial4,
        paraTrial5,
        paraTrial6,
        scrabTrial1,
        scrabTrial2,
        scrabTrial3,
        scrabTrial4,
        scrabTrial5,
        scrabTrial6,
        scrabTrial7,
        scrabTrial8,
        none
    }

    public Trial TrialValue
    {
        get
        {
            return this.m_trial;
        }
        set
        {
            this.m_trial = value;
        }
    }

    /// <summary>
    /// Set to true on activation; within this file it is otherwise only carried through save and
    /// restore.
    /// </summary>
    private bool m_isOn;


    public UnityEngine.ParticleSystem m_embersParticle;
    public UnityEngine.ParticleSystem m_torchParticle;
    /// <summary>
    /// Looked up in Start; StoreState and RestoreState dereference it, so they expect Start to have
    /// run and a Light to exist on this object or a child.
    /// </summary>
    private UnityEngine.Light m_fireLight;

    // Use this for initialization
    void Start()
    {
        // Maps each state id to its enter, execute and exit handlers; Init receives this table
        // together with the idle state as the starting state.
        Dictionary<JAWStateMachine.SMStates, JAWState> dictStates = new Dictionary<JAWStateMachine.SMStates, JAWState>(MyStateMachineComparer.Instance);
        dictStates.Add(JAWStateMachine.SMStates.FlintLockIdle, new JAWState(this.IdleEnter,
                                                                        this.IdleExecute,
                                                                        this.IdleExit)
                       );
        dictStates.Add(JAWStateMachine.SMStates.FlintLockActivated, new JAWState(this.ActivatedEnter,
                                                             this.ActivatedExecute,
                                                             this.ActivatedExit)
               );

        Init(dictStates, JAWStateMachine.SMStates.FlintLockIdle);
        // GetComponentInChildren searches this object itself before its children.
        m_fireLight = gameObject.GetComponentInChildren<UnityEngine.Light>();
        base.Start();

    }

    void turnFireOn()
    {

        m_embersParticle.Play();
        m_torchParticle.Play();
        m_fireLight.enabled = true;


    }


    /// <summary>
    /// Only requests the activated state; the progress bookkeeping, the animator trigger and the
    /// music call happen in ActivatedEnter when the state machine enters it.
    /// </summary>
    public void FlintLockActivated()
    {
       


        SetState(JAWStateMachine.SMStates.FlintLockActivated, false, false);
    }

    /// <summary>
    /// Fires only the device vibration event; the activation path in this file does not call it, so
    /// it has to be invoked separately.
    /// </summary>
    public void DoFlintLockActivateVibration()
    {
        App.DeviceVibration.StartVibrationEvent(DeviceVibration.VibrationEvents.FlintLockActivated);
    }

    #region SaveRestore
    /// <summary>
    /// Snapshot of the lock's savable data, layered on the state-driven base snapshot.
    /// </summary>
    public class FlintLockObjectState : StateDrivenObjectState
    {
        private const int nVersion = 0;

        public ParticleSystemState m_savedEmbersParticleState;
        public ParticleSystemState m_savedTorchParticleState;
        public bool m_savedFireLightEnabled;
        public bool m_savedIsOn;

        public FlintLockObjectState() { }

        /// <summary>
        /// Used by Clone; copies this class's fields and lets the base constructor copy the
        /// inherited ones.
        /// </summary>
        private FlintLockObjectState(FlintLockObjectState state)
            : base(state)
        {
            m_savedEmbersParticleState = state.m_savedEmbersParticleState;
            m_savedTorchParticleState = state.m_savedTorchParticleState;
            m_savedFireLightEnabled = state.m_savedFireLightEnabled;
            m_savedIsOn = state.m_savedIsOn;
        }

        public override ScriptedObjectState Clone()
        {
            return new FlintLockObjectState(this);
        }

        /// <summary>
        /// The call order here is the layout of the saved data: version, embers, torch, light flag,
        /// on flag, then the base data. Reordering or inserting calls makes previously written data
        /// land in the wrong fields.
        /// </summary>
        public override void IO()
        {
            // Always save a version number before any data
            int nVersion = 0;
            IOStream.IO(ref nVersion);

            App.SaveLoadSystem.IOParticleSystemState(ref m_savedEmbersParticleState);
            App.SaveLoadSystem.IOParticleSystemState(ref m_savedTorchParticleState);
            IOStream.IO(ref m_savedFireLightEnabled);
            IOStream.IO(ref m_savedIsOn);

            base.IO();
        }

        public override SaveLoad.ClassID GetClassID()
        {
            return SaveLoad.ClassID.FlintLockObjectState;
        }
    }

    /// <summary>
    /// Replaces ObjectState with a fresh snapshot on every call, fills this class's fields and then
    /// lets the base add its part; it always reports success.
    /// </summary>
    public override bool StoreState()
    {

        ObjectState = new FlintLockObjectState();
        FlintLockObjectState localState = ObjectState as FlintLockObjectState;

        localState.m_savedEmbersParticleState = Savable.SaveParticleSystemState(m_embersParticle);
        localState.m_savedTorchParticleState = Savable.SaveParticleSystemState(m_torchParticle);
        localState.m_savedFireLightEnabled = m_fireLight.enabled;
        localState.m_savedIsOn = m_isOn;

        base.StoreState();

        return (true);
    }

    /// <summary>
    /// Does nothing when the object is due to reset on level load, unless forced. The cast expects
    /// ObjectState to come from StoreState; the base restores first, then particles, light and on
    /// flag are written back.
    /// </summary>
    public override void RestoreState(bool bForceRestore = false)
    {
        if (!bForceRestore && WillResetOnLevelLoad())
        {
            return;
        }

        FlintLockObjectState localState = ObjectState as FlintLockObjectState;

        base.RestoreState();


        Savable.RestoreParticleSystemState(localState.m_savedEmbersParticleState, ref m_embersParticle);
        Savable.RestoreParticleSystemState(localState.m_savedTorchParticleState, ref m_torchParticle);

        m_fireLight.enabled = localState.m_savedFireLightEnabled;
        m_isOn = localState.m_savedIsOn;
        
        
        
    }
    public override bool UpdateState()
    {
        return (StoreState());
    }
    #endregion
    private static int m_nIdleOffState = UnityEngine.Animator.StringToHash("Base Layer.IdleOff");

    /// <summary>
    /// Runs on each entry to the activated state. For example, with m_trial set to scrabTrial3,
    /// index 2 of the scrab list is checked. If it was false, bScrab becomes true, and either way
    /// the entry ends up true. A second activation of the same trial therefore leaves both flags
    /// false.
    /// </summary>
    private void ActivatedEnter()
    {
        bool bPara = false;
        bool bScrab = false;

        Animator.SetTrigger("on");
        m_isOn = true;

		switch(m_trial)
        {
            case Trial.paraTrial1:
                {
                    if (!App.getInstance().m_lstParaHubTrials[0])
                        bPara = true;

                    App.getInstance().m_lstParaHubTrials[0] = true;
                    break;
                }
            case Trial.paraTrial2:
                {
                    if (!App.getInstance().m_lstParaHubTrials[1])
                        bPara = true;

                    App.getInstance().m_lstParaHubTrials[1] = true;
                    break;
                }
            case Trial.paraTrial3:
                {
                    if (!App.getInstance().m_lstParaHubTrials[2])
                        bPara = true;

                    App.getInstance().m_lstParaHubTrials[2] = true;
                    break;
                }
            case Trial.paraTrial4:
                {
                    if (!App.getInstance().m_lstParaHubTrials[3])
                        bPara = true;

                    App.getInstance().m_lstParaHubTrials[3] = true;
                    break;
                }
            case Trial.paraTrial5:
                {
                    if (!App.getInstance().m_lstParaHubTrials[4])
                        bPara = true;

                    App.getInstance().m_lstParaHubTrials[4] = true;
                    break;
                }
            case Trial.paraTrial6:
                {
                    if (!App.getInstance().m_lstParaHubTrials[5])
                        bPara = true;

                    App.getInstance().m_lstParaHubTrials[5] = true;
                    break;
                }

            case Trial.scrabTrial1:
                {
                    if (!App.getInstance().m_lstScrabHubTrials[0])
                        bScrab = true;

                    App.getInstance().m_lstScrabHubTrials[0] = true;
                    break;
                }
            case Trial.scrabTrial2:
                {
                    if (!App.getInstance().m_lstScrabHubTrials[1])
                        bScrab = true;

                    App.getInstance().m_lstScrabHubTrials[1] = true;
                    break;
                }
            case Trial.scrabTrial3:
                {
                    if (!App.getInstance().m_lstScrabHubTrials[2])
                        bScrab = true;

                    App.getInstance().m_lstScrabHubTrials[2] = true;
                    break;
                }
            case Trial.scrabTrial4:
                {
                    if (!App.getInstance().m_lstScrabHubTrials[3])
                        bScrab = true;

                    App.getInstance().m_lstScrabHubTrials[3] = true;
                    break;
                }
            case Trial.scrabTrial5:
                {
                    if (!App.getInstance().m_lstScrabHubTrials[4])
                        bScrab = true;

                    App.getInstance().m_lstScrabHubTrials[4] = true;
                    break;
                }
            case Trial.scrabTrial6:
                {
                    if (!App.getInstance().m_lstScrabHubTrials[5])
                        bScrab = true;

                    App.getInstance().m_lstScrabHubTrials[5] = true;
                    break;
                }
            case Trial.scrabTrial7:
                {
                    if (!App.getInstance().m_lstScrabHubTrials[6])
                        bScrab = true;

                    App.getInstance().m_lstScrabHubTrials[6] = true;
                    break;
                }
            case Trial.scrabTrial8:
                {
                    if (!App.getInstance().m_lstScrabHubTrials[7])
                        bScrab = true;

                    App.getInstance().m_lstScrabHubTrials[7] = true;
                    break;
                }
        }
        

        // Counts completed entries only in the list whose trial was newly completed and sets
        // nMaxAmount to that list's size; when neither flag is set, both stay 0.
        int nCurrentAmount = 0;
        int nMaxAmount = 0;

        if (bPara)
        {
            if (App.getInstance().m_lstParaHubTrials[0])
                nCurrentAmount++;

            if (App.getInstance().m_lstParaHubTrials[1])
                nCurrentAmount++;

            if (App.getInstance().m_lstParaHubTrials[2])
                nCurrentAmount++;

            if (App.getInstance().m_lstParaHubTrials[3])
                nCurrentAmount++;

            if (App.getInstance().m_lstParaHubTrials[4])
                nCurrentAmount++;

            if (App.getInstance().m_lstParaHubTrials[5])
                nCurrentAmount++;

            nMaxAmount = 6;

        }
        else if (bScrab)
        {
            if (App.getInstance().m_lstScrabHubTrials[0])
                nCurrentAmount++;

            if (App.getInstance().m_lstScrabHubTrials[1])
                nCurrentAmount++;

            if (App.getInstance().m_lstScrabHubTrials[2])
                nCurrentAmount++;

            if (App.getInstance().m_lstScrabHubTrials[3])
                nCurrentAmount++;

            if (App.getInstance().m_lstScrabHubTrials[4])
                nCurrentAmount++;

            if (App.getInstance().m_lstScrabHubTrials[5])
                nCurrentAmount++;

            if (App.getInstance().m_lstScrabHubTrials[6])
                nCurrentAmount++;

            if (App.getInstance().m_lstScrabHubTrials[7])
                nCurrentAmount++;

            nMaxAmount = 8;
        }

        // The guard also keeps the division from running with nMaxAmount at 0. Integer division
        // maps progress to 1 to 5: three of six para trials gives 3 * 4 / 6 = 2, plus 1 = 3. One
        // of eight scrab trials gives 4 / 8 = 0, plus 1 = 1, and all of either list gives 5.
        if (nCurrentAmount > 0)
            App.getInstance().m_nTrialSuccess = (nCurrentAmount * 4 / nMaxAmount) + 1;
        // Called on every entry to the activated state, including repeated trials and none.
        App.musicsystem.GamePlayLevelUp();
    }

    /// <summary>
    /// The remaining handlers are empty; each JAWState is built from an enter, execute and exit
    /// delegate, and these fill those slots.
    /// </summary>
    private void ActivatedExecute()
    {
    }

    private void ActivatedExit()
    {
    }

    private void IdleEnter()
    {
    }

    private void IdleExecute()
    {
    }

    private void IdleExit()
    {
    }

}
