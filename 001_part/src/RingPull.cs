/*
 * A pullable ring driven by a two-state machine, RingPullIdle and RingPullPulled. RingPullPulled
 * plays the pull sound and enters the pulled state, which fires the animator trigger tActivate and
 * returns to idle once the animator has settled in Idle. RingPullEvent forwards a LeverPulled
 * scripted event for Abe only while enabled. The enable flag is the one value this class adds to
 * the saved state.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Mechanical/Ring Pull/Ring Pull")]
[System.Serializable]
public class RingPull : JAWStateDriven
{
	public class RingPullObjectState : StateDrivenObjectState
	{
		private	const int	nVersion = 0;

		public bool			m_savedEnabledRingPull;

		public RingPullObjectState() : base() { }
		
		private RingPullObjectState(RingPullObjectState state) : base(state)
		{
			m_savedEnabledRingPull = state.m_savedEnabledRingPull;
		}
		
		public override ScriptedObjectState Clone()
		{
			ScriptedObjectState newSOS = new RingPullObjectState(this);
			return newSOS;
		}
		
		/// <summary>
		/// Version number first, then the enable flag, then the base fields; loading reads the same
		/// sequence.
		/// </summary>
		public override void IO()
		{
			int nSavedFileVersion = 0;
			IOStream.IO(ref nSavedFileVersion);

			IOStream.IO(ref m_savedEnabledRingPull);

			base.IO();
		}

		public override SaveLoad.ClassID GetClassID()
		{
			return SaveLoad.ClassID.RingPullObjectState;
		}
	}

	// Members
	
	[SerializeField] private bool m_bEnabled = false;
	[SerializeField] private Transform m_cTrigger = null;
	[SerializeField] private Transform m_cTargetMatchLocation = null;
	
	// Built-Ins
	
	static private int m_nIdleState = Animator.StringToHash("Base Layer.Idle");
	
	// Properties
	
	public bool Enabled
	{
		get { return m_bEnabled; }
		set { m_bEnabled = value; }
	}
	
	public Transform Trigger
	{
		get { return m_cTrigger; }
		set { m_cTrigger = value; }
	}
	
	public Transform TargetMatchLocation
	{
		get { return m_cTargetMatchLocation; }
		set { m_cTargetMatchLocation = value; }
	}
	
	public void RingPullPulled()
	{
		AkSoundEngine.PostEvent("Play_abe_rope_pull_elum_bell", gameObject);
		SetState(JAWStateMachine.SMStates.RingPullPulled, false, false);
	}
	
	// States
	
	public void RingPullEvent()
	{
		// When disabled, nothing is sent; the flag gates only this event, not RingPullPulled.
		if (Enabled)
		{
			ScriptedInputEvent(ScriptedEvent.ScriptedEventMethod.LeverPulled, ScriptedEvent.ScriptedEventMask.Abe);
		}
	}
	
	public void RingPullEnable()
	{
		Enable();
	}
	
	public void RingPullDisable()
	{
		Disable();
	}
	
	public void RingPullToggleEnableDisable()
	{
		ToggleEnableDisable();
	}
	
	// Helper
	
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
	
	// State Machine
	
	public override void Start()
	{
		// The table maps each state to its enter, execute and exit callbacks. Init is given the
		// table and the starting state RingPullIdle before base.Start runs.
		System.Collections.Generic.Dictionary<JAWStateMachine.SMStates, JAWState> sm_ditSM
			= new System.Collections.Generic.Dictionary<JAWStateMachine.SMStates, JAWState>(MyStateMachineComparer.Instance);
		
		sm_ditSM.Add(JAWStateMachine.SMStates.RingPullIdle, new JAWState(IdleEnter, IdleExecute, IdleExit));
		sm_ditSM.Add(JAWStateMachine.SMStates.RingPullPulled, new JAWState(PulledEnter, PulledExecute, PulledExit));
		
		// Set Base State
		Init(sm_ditSM, JAWStateMachine.SMStates.RingPullIdle);
		
		base.Start();
	}
	
	// ScriptedObject Intraface
	
	override public bool StoreState()
	{
		ObjectState = new RingPullObjectState();
		RingPullObjectState SOS = ObjectState as RingPullObjectState;

		SOS.m_savedEnabledRingPull = m_bEnabled;

		base.StoreState();
		return true;
	}

	override public void RestoreState(bool bForceRestore = false)
	{
		if (!bForceRestore)
		{
			if (WillResetOnLevelLoad())
			{
				return;
			}
		}
		
		RingPullObjectState SOS = ObjectState as RingPullObjectState;
		base.RestoreState(false);

		// The base restore runs first, then the enable flag is put back.
		m_bEnabled = SOS.m_savedEnabledRingPull;
	}
	
	override public bool UpdateState()
	{
		return StoreState();
	}
	
	// State Machine
	
	private void IdleEnter()
	{
	}
	
	private void IdleExecute()
	{
	}
	
	private void IdleExit()
	{
	}
	
	private void PulledEnter()
	{
		m_cAnimator.SetTrigger("tActivate");
	}
	
	private void PulledExecute()
	{
		// The check waits until the animator's current state is Idle and no transition is running.
		// The machine therefore returns to RingPullIdle only after the pull animation has played
		// back to Idle.
		if ((m_cCurrentStateInfo.nameHash == m_nIdleState)
		&&  (m_cAnimator.IsInTransition(0) == false))
		{
			SetState(JAWStateMachine.SMStates.RingPullIdle, false, false);
		}
	}
	
	private void PulledExit()
	{
		// Clearing the trigger on exit stops a leftover tActivate from firing the animation again
		// later.
		m_cAnimator.ResetTrigger("tActivate");
	}
}
