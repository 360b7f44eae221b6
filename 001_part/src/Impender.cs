/*
 * Drives a physics hazard through two states, idle and rolling, which Start registers with the
 * base state machine. Entering rolling makes the rigidbody non-kinematic so physics moves it, and
 * leaving rolling makes it kinematic again and stops the device vibration. Every frame, in either
 * state, each active character whose controller bounds overlap this collider is sent one prebuilt
 * damage message. SetRolling is the outside entry into rolling. Disabling the object outside a
 * gameplay pause resets the machine to idle, and StoreState and RestoreState carry the rigidbody
 * state through save and load.
 */
using UnityEngine;
using System.Collections.Generic;

public class Impender : JAWStateMachine
{
    private Rigidbody mRigidbody;

    /// <summary>
    /// Read once in Start to build the damage message, so changing it afterwards does not change
    /// the damage that is sent.
    /// </summary>
    public int m_nDamageAmount = 100;

    private TakeDamageMessage m_cTakeDamageMessage;

    //------------------------ STATES -------------------------------

    void IdleEnter()
    {
    }

    void IdleExecute()
    {
    }

    void IdleExit()
    {
    }

    void RollingEnter()
    {
        setKinematic(false);
    }

    void RollingExecute()
    {
        //Start vibration if happening within camera view
        if (IsObjectOnScreen())
        {
            // Called on every rolling frame, but the helper starts the vibration event only when
            // it is not already the current one, so later on-screen frames do nothing.
            StartImpenderPulseVibration();
        }
        else //stop vibration
        {
            StopImpenderPulseVibration();
        }

    }

    void RollingExit()
    {
        StopImpenderPulseVibration();

        setKinematic(true);
    }

    //------------------------ END OF STATES -------------------------------

    void Awake()
    {
        // May be null; setKinematic checks for that, while StoreState and RestoreState pass it on
        // as it is.
        mRigidbody = gameObject.GetComponent<Rigidbody>();

        base.Awake();
    }

    // Use this for initialization
    void Start()
    {
        // Built once and reused for every hit; it carries this transform along with the damage
        // amount.
        m_cTakeDamageMessage = new TakeDamageMessage(TakeDamageMessage.Types.Impender, m_nDamageAmount, 0.0f, transform);

        // Dictionary: Map states to functions
        Dictionary<SMStates, JAWState> MyStates = new Dictionary<SMStates, JAWState>(MyStateMachineComparer.Instance)
        {
            { SMStates.ImpenderIdle, new JAWState(IdleEnter, IdleExecute, IdleExit) },
            { SMStates.ImpenderRolling, new JAWState(RollingEnter, RollingExecute, RollingExit) }
        };

        Init(MyStates, SMStates.ImpenderIdle);

        base.Start();
    }

    // Update is called once per frame
    public override void Update()
    {
        // Bounds.Intersects compares axis-aligned boxes, so touching the collider's bounding box
        // is enough. A character that stays inside gets one message per frame.
        for  (int i = 0; i < Character.m_lstCharacter.Count; ++i)
  		{
  			if (Character.m_lstCharacter[i].IsActiveInGameplay())
  			{
                if(collider.bounds.Intersects(Character.m_lstCharacter[i].CharacterController.bounds))
                {
                   Messenger.SendMessage(m_cTakeDamageMessage, Character.m_lstCharacter[i].transform);
                }
            }
        } 

        base.Update();
    }

    void OnTriggerEnter(Collider collider)
    {
    }

    void Smash()
    {
    }

    public void SetRolling()
    {
        SetState(SMStates.ImpenderRolling);
    }

    public void setKinematic(bool enabled)
    {
        if (mRigidbody != null)
        {
            mRigidbody.isKinematic = enabled;
            // Waking the body after the switch lets it simulate at once, even if it had been
            // sleeping.
            mRigidbody.WakeUp();
        }
    }

    void OnDisable()
    {
        // Disabling during a gameplay pause keeps the current state, so a rolling hazard is still
        // rolling after the pause; any other disable sends it back to idle.
        if (App.getInstance().IsGameplayPaused())
        {
            return;
        }

        ReInitStateMachine(SMStates.ImpenderIdle);
    }

    /// Helpers
    void StartImpenderPulseVibration()
    {
        //Start only we are not in the right vibration global state
        if (App.DeviceVibration.m_eCurrentVibrationEvent != DeviceVibration.VibrationEvents.RollingRockMoving)
        {
            App.DeviceVibration.StartVibrationEvent(DeviceVibration.VibrationEvents.RollingRockMoving);
        }
    }

    void StopImpenderPulseVibration()
    {
        //Stop only if we are in this vibration state
        if (App.DeviceVibration.m_eCurrentVibrationEvent == DeviceVibration.VibrationEvents.RollingRockMoving)
        {
            App.DeviceVibration.StopVibrationEvent(DeviceVibration.VibrationEvents.RollingRockMoving);
        }
    }

    public override bool StoreState()
    {
        // Each store makes a new state object instead of changing the one stored earlier.
        ObjectState = new ImpenderObjectState();

        ImpenderObjectState state = ObjectState as ImpenderObjectState;

        state.m_savedRigidBodyState	= Savable.SaveRigidBodyState(mRigidbody);

        base.StoreState();

        return true;
    }

    public override void RestoreState(bool bForceRestore = false)
    {
        // Unless forced, an object flagged to reset on level load skips restoring and keeps its
        // fresh scene state.
        if (!bForceRestore && WillResetOnLevelLoad() == true)
        {
            return;
        }

        ImpenderObjectState state = ObjectState as ImpenderObjectState;

        // The base state is restored first and the rigidbody values are applied after it.
        base.RestoreState();

      	Savable.RestoreRigidBodyState(state.m_savedRigidBodyState, ref mRigidbody);
    }


    public override bool UpdateState()
    {
        return StoreState();
    }

    #region ImpenderObjectState
    /// <summary>
    /// Save snapshot that adds the rigidbody state to the state-machine base state; Clone copies it
    /// through the private copy constructor.
    /// </summary>
    public class ImpenderObjectState : StateMachineObjectState
    {
        private const int nVersion = 0;

        public RigidBodyState m_savedRigidBodyState;

        public ImpenderObjectState() : base() {}

        private ImpenderObjectState(ImpenderObjectState state) : base(state)
        {
            m_savedRigidBodyState = state.m_savedRigidBodyState;
        }

        public override ScriptedObjectState Clone()
        {
            ImpenderObjectState clone = new ImpenderObjectState(this);
            return clone;
        }
       
    	public override void IO()
		{
	        int nSerializedVersion = nVersion;
    	    // The version goes first, then the rigidbody state, then the base fields; this order
    	    // is the stream layout, so reading and writing must keep it.
    	    IOStream.IO(ref nSerializedVersion);
	    
	        App.SaveLoadSystem.IORigidBodyState(ref m_savedRigidBodyState);
	        
	        base.IO();
	    }
     
        public override SaveLoad.ClassID GetClassID()
        {
            return SaveLoad.ClassID.ImpenderObjectState;
        }
    }
    #endregion
}
