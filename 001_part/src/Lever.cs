/*
 * Runs a lever as a state machine with an idle state and four pull states: Abe or Slig, pulling
 * left or right. A Pulled* call queues a short sound delay and enters the matching pull state.
 * That state's Enter crossfades the animator to the pull clip, and its Execute waits until the
 * animator is back in Idle, with no transition running, before returning to LeverIdle. CanBePulled
 * is true only while idle. LeverPulled raises the scripted event only while m_bEnabled is set.
 * StoreState and RestoreState snapshot the enabled flag, four animator bools and CanBePulled
 * through LeverObjectState.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Scripts/Mechanical/Lever/Lever")]
public class Lever : JAWStateDriven
{
    /// <summary>
    /// When set, the delayed sound in Update posts the lever sound, stops the generator ambience
    /// and sets the hub state, instead of the plain pull sound.
    /// </summary>
    public bool m_bShutdownGenerator = false;
    /// <summary>
    /// Seconds left before the pull sound is posted; 0 means no sound is pending. Each Pulled* call
    /// sets it to 0.03.
    /// </summary>
    private float m_fDelaySFX = 0.0f;
    /// <summary>
    /// Read only by LeverPulled. The enable, disable and toggle calls and RestoreState change it;
    /// the pull states neither read nor change it.
    /// </summary>
    public bool m_bEnabled;
    public Transform m_cHandIK;
    public Transform m_cAbeLeftIK;
    public Transform m_cAbeRightIK;

    /// <summary>
    /// Set by IdleEnter and cleared by IdleExit, so it is false for the whole of a pull. It is
    /// saved and restored with the object state.
    /// </summary>
    public bool CanBePulled = true;

    /// <summary>
    /// These hashes are compared with m_cCurrentStateInfo.nameHash and passed to CrossFade, so each
    /// path string must match a layer and state name in the animator.
    /// </summary>
    private static int m_nIdleState = Animator.StringToHash("Base Layer.Idle");
    private static int m_nAbePullLeftState = Animator.StringToHash("Base Layer.Abe Pull Left");
    private static int m_nAbePullRightState = Animator.StringToHash("Base Layer.Abe Pull Right");
    private static int m_nSligPullLeftState = Animator.StringToHash("Base Layer.Slig Pull Left");
    private static int m_nSligPullRightState = Animator.StringToHash("Base Layer.Slig Pull Right");

    public void LeverPulled()
    {
        if( m_bEnabled )
        {
            // When the lever is disabled the pull animation can still play, but no scripted event
            // fires.
            ScriptedInputEvent( ScriptedEvent.ScriptedEventMethod.LeverPulled, ScriptedEvent.ScriptedEventMask.Abe );
        }
    }

    public void LeverEnable()
    {
        Enable();
    }

    public void LeverDisable()
    {
        Disable();
    }

    public void LeverToggleEnableDisable()
    {
        ToggleEnableDisable();
    }

    private void Enable()
    {
        m_bEnabled = true;
    }

    private void Disable()
    {
        m_bEnabled = false;
    }

    private void ToggleEnableDisable()
    {
        m_bEnabled = !m_bEnabled;
    }

	public override void Start()
	{
        // Each lever state maps to its enter, execute and exit handlers. Init must run before
        // base.Start so the machine starts in LeverIdle.
        Dictionary<JAWStateMachine.SMStates, JAWState> myDictionary =
        new Dictionary<JAWStateMachine.SMStates, JAWState>(MyStateMachineComparer.Instance) {
                                                { JAWStateMachine.SMStates.LeverIdle,			new JAWState(IdleEnter,         IdleExecute,            IdleExit) },
                                                { JAWStateMachine.SMStates.LeverPullLeftAbe,	new JAWState(PullLeftAbeEnter,  PullLeftAbeExecute,     PullLeftAbeExit) },
                                                { JAWStateMachine.SMStates.LeverPullRightAbe,	new JAWState(PullRightAbeEnter, PullRightAbeExecute,    PullRightAbeExit) },
                                                { JAWStateMachine.SMStates.LeverPullLeftSlig,	new JAWState(PullLeftSligEnter, PullLeftSligExecute,    PullLeftSligExit) },
                                                { JAWStateMachine.SMStates.LeverPullRightSlig,	new JAWState(PullRightSligEnter,PullRightSligExecute,   PullRightSligExit) },
                                            };
        base.Init(myDictionary, JAWStateMachine.SMStates.LeverIdle);
        base.Start();
    }

	public override void Update()
	{
        // The countdown posts the sound on the frame it crosses zero. For example, at 60 fps
        // (about 0.0167 s a frame), 0.03 becomes 0.0133 and then -0.0033, so the sound fires on
        // the second frame and the value is reset to 0.
        if( m_fDelaySFX > 0.0f )
        {
            m_fDelaySFX -= Time.deltaTime;
            if( m_fDelaySFX <= 0.0f )
            {
                m_fDelaySFX = 0.0f;
                if (m_bShutdownGenerator == true)
                {
                    AkSoundEngine.PostEvent("Play_z4_lever_FH", gameObject);
                    AkSoundEngine.PostEvent("Stop_amb_zulag4_generator", gameObject);
                    AkSoundEngine.PostEvent("Set_state_zulag_hub", gameObject);
                }
                else
                {
                    AkSoundEngine.PostEvent("Play_Lever_Pull", gameObject);
                }
            }
        }
        base.Update();
    }

    public void PulledLeftAbe()
    {
        // The sound delay and the state change are made together, so every pull by either
        // character gets one sound roughly 0.03 s later.
        m_fDelaySFX = 0.03f;
        SetState(JAWStateMachine.SMStates.LeverPullLeftAbe);
    }

    public void PulledRightAbe()
    {
        m_fDelaySFX = 0.03f;
        SetState(JAWStateMachine.SMStates.LeverPullRightAbe);
    }

    public void PulledLeftSlig()
    {
        m_fDelaySFX = 0.03f;
        SetState(JAWStateMachine.SMStates.LeverPullLeftSlig);
    }

    public void PulledRightSlig()
    {
        m_fDelaySFX = 0.03f;
        SetState(JAWStateMachine.SMStates.LeverPullRightSlig);
    }

    public override bool StoreState()
    {
        // A fresh snapshot object replaces ObjectState on every store. The animator bools are read
        // at the moment of the call.
        ObjectState = new LeverObjectState();

        LeverObjectState cObjectState = ObjectState as LeverObjectState;
        cObjectState.m_savedEnabledLever = m_bEnabled;
        cObjectState.m_savedAbePulledLeft = m_cAnimator.GetBool("bAbePullLeft");
        cObjectState.m_savedAbePulledRight = m_cAnimator.GetBool("bAbePullRight");
        cObjectState.m_savedSligPulledLeft = m_cAnimator.GetBool("bSligPullLeft");
        cObjectState.m_savedSligPulledRight = m_cAnimator.GetBool("bSligPullRight");

        cObjectState.m_savedCanBePulled = CanBePulled;

        // The base snapshot is stored after the lever's own fields are filled in.
        base.StoreState();
        return true;        
    }

    public override void RestoreState(bool bForceRestore = false)
    {
        //don't restore on level load if this is a soft checkpoint (this object was in the failure stack)
        if (bForceRestore == false && WillResetOnLevelLoad() == true)
        {
            return;
        }

        LeverObjectState cObjectState = ObjectState as LeverObjectState;

        // The base state is restored first and the lever fields after it, so the enabled flag, the
        // animator bools and CanBePulled come from this snapshot. Restoring does not run IdleEnter
        // or IdleExit.
        base.RestoreState(false);
        m_bEnabled = cObjectState.m_savedEnabledLever;
        m_cAnimator.SetBool("bAbePullLeft", cObjectState.m_savedAbePulledLeft);
        m_cAnimator.SetBool("bAbePullRight", cObjectState.m_savedAbePulledRight);
        m_cAnimator.SetBool("bSligPullLeft", cObjectState.m_savedSligPulledLeft);
        m_cAnimator.SetBool("bSligPullRight", cObjectState.m_savedSligPulledRight);
        
        CanBePulled = cObjectState.m_savedCanBePulled;
    }

    public override bool UpdateState()
    {
        // Refreshing the saved state simply takes a new snapshot.
        return StoreState();
    }

    private void IdleEnter()
    {
        CanBePulled = true;
    }

    private void IdleExecute()
    {
        //nothing
    }

    private void IdleExit()
    {
        CanBePulled = false;
    }

    private void PullLeftAbeEnter()
    {
        Animator.CrossFade(m_nAbePullLeftState, 0.0f);
    }

    private void PullLeftAbeExecute()
    {
        // The pull ends only after the animator has returned to Idle and no transition is running
        // on layer 0. This stops the state from going back to idle while the crossfade is still
        // blending.
        if (m_cCurrentStateInfo.nameHash == m_nIdleState && !m_cAnimator.IsInTransition(0))
        {
            SetState(JAWStateMachine.SMStates.LeverIdle);
        }
    }

    private void PullLeftAbeExit()
    {
    }

    private void PullLeftSligEnter()
    {
        m_cAnimator.CrossFade(m_nSligPullLeftState, 0.0f);
    }

    private void PullLeftSligExecute()
    {
        if (m_cCurrentStateInfo.nameHash == m_nIdleState && !m_cAnimator.IsInTransition(0))
        {
            SetState(JAWStateMachine.SMStates.LeverIdle);
        }
    }

    private void PullLeftSligExit()
    {
    }

    private void PullRightAbeEnter()
    {
        Animator.CrossFade(m_nAbePullRightState, 0.0f);
    }

    private void PullRightAbeExecute()
    {
        if (m_cCurrentStateInfo.nameHash == m_nIdleState && !m_cAnimator.IsInTransition(0))
        {
            SetState(JAWStateMachine.SMStates.LeverIdle);
        }
    }

    private void PullRightAbeExit()
    {
    }

    private void PullRightSligEnter()
    {
        m_cAnimator.CrossFade(m_nSligPullRightState, 0.0f);
    }

    private void PullRightSligExecute()
    {
        if (m_cCurrentStateInfo.nameHash == m_nIdleState && !m_cAnimator.IsInTransition(0))
        {
            SetState(JAWStateMachine.SMStates.LeverIdle);
        }
    }

    private void PullRightSligExit()
    {
    }

    /// <summary>
    /// Save record for one lever. It holds the enabled flag, the four pull bools read from the
    /// animator and CanBePulled, on top of the base state-driven data.
    /// </summary>
    public class LeverObjectState : StateDrivenObjectState
    {
        private const int nVersion = 0;
        public bool m_savedEnabledLever;
        public bool m_savedAbePulledLeft;
        public bool m_savedAbePulledRight;
        public bool m_savedSligPulledLeft;
        public bool m_savedSligPulledRight;
        public bool m_savedCanBePulled;

        public LeverObjectState()
            : base()
        {
            //nothing
        }

        /// <summary>
        /// Used by Clone. It copies every lever field on top of the base copy of the same state.
        /// </summary>
        private LeverObjectState(LeverObjectState state)
            : base(state)
        {
            m_savedEnabledLever = state.m_savedEnabledLever;
            m_savedAbePulledLeft = state.m_savedAbePulledLeft;
            m_savedAbePulledRight = state.m_savedAbePulledRight;
            m_savedSligPulledLeft = state.m_savedSligPulledLeft;
            m_savedSligPulledRight = state.m_savedSligPulledRight;
            m_savedCanBePulled = state.m_savedCanBePulled;
        }

        public override ScriptedObjectState Clone()
        {
            return new LeverObjectState(this);
        }

        public override void IO()
        {
            int nLocalVersion = 0;
            // The version integer comes first and the six flags follow in a fixed order, then the
            // base data. This order is the layout of the saved record.
            IOStream.IO(ref nLocalVersion);

            IOStream.IO(ref m_savedEnabledLever);
            IOStream.IO(ref m_savedAbePulledLeft);
            IOStream.IO(ref m_savedAbePulledRight);
            IOStream.IO(ref m_savedSligPulledLeft);
            IOStream.IO(ref m_savedSligPulledRight);
            IOStream.IO(ref m_savedCanBePulled);

            base.IO();
        }

        public override SaveLoad.ClassID GetClassID()
        {
            return SaveLoad.ClassID.LeverObjectState;
        }
    }
}
