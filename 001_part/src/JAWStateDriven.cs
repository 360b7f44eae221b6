/*
 * Adds Unity Animator support to a state machine component. Awake finds the Animator if none is
 * assigned, LateUpdate caches the base layer's current and next state info, and each state switch
 * or re-init clears the target-match and interruptable flags. Pausing zeroes the animator speed
 * after keeping the old speed in a pause record, and unpausing writes that speed back, so
 * UnPauseObject depends on PauseObject having run. StoreState copies the match-target fields,
 * flags and, while active, the animator state into a StateDrivenObjectState, and RestoreState
 * copies them back. That class's IO passes the same fields through the save/load stream in a fixed
 * order.
 */
using UnityEngine;
using System.Collections.Generic;

public class JAWStateDriven : JAWStateMachine {
	
	// These are constant across all states driven derived from this class
	protected Animator m_cAnimator;
	public Vector3 lastAngles;
	public Vector3 lastPosition;
	/// <summary>
	/// Refreshed only in LateUpdate; they keep their default values if the object has no Animator.
	/// </summary>
	protected AnimatorStateInfo m_cCurrentStateInfo;
	protected AnimatorStateInfo m_cNextStateInfo;
	private bool m_bApplyAnimatorDelta = true;
	
	/// <summary>
	/// Nullable so that "not set" is kept through store and restore; the matching properties below
	/// read .Value.
	/// </summary>
	protected Vector3? m_vecMatchTargetHandPosition;
	protected Quaternion? m_vecMatchTargetHandRotation;
	protected Vector3? m_vecMatchTargetFootPosition;
	protected Vector3? m_vecMatchTargetRootPosition;
	protected Quaternion m_quatMatchTargetRotation;
	protected AvatarTarget m_eMatchTargetAvatarTarget;
	
	/// <summary>
	/// Cleared on every SetState overload and on ReInitStateMachine, so a target match set in one
	/// state does not carry into the next.
	/// </summary>
	protected bool m_bTargetMatchPositionSet = false;
	
	/// <summary>
	/// Changed only by the private Interruptable and NonInterruptable methods, by a restore, or by
	/// the reset on each state change; outside code reads it through IsInterruptable.
	/// </summary>
	bool m_bInterruptable = false;
	
	public Animator Animator
	{
		get { return m_cAnimator; }
	}
	
	public bool ApplyAnimatorDelta
	{
		get { return m_bApplyAnimatorDelta; }
		set { m_bApplyAnimatorDelta = value; }
	}
	
	public AnimatorStateInfo CurrentStateInfo
	{
		get { return m_cCurrentStateInfo; }
	}
	
	public AnimatorStateInfo NextStateInfo
	{
		get { return m_cNextStateInfo; }
	}
	
	/// <summary>
	/// Like the other nullable-backed getters below, this throws InvalidOperationException when the
	/// field has no value, so check HasValue on the field first.
	/// </summary>
	protected Vector3 MatchTargetHandPosition
	{
		get { return m_vecMatchTargetHandPosition.Value; }
	}
	
	protected Quaternion MatchTargetHandRotation
	{
		get { return m_vecMatchTargetHandRotation.Value; }
	}
	
	protected Vector3 MatchTargetFootPosition
	{
		get { return m_vecMatchTargetFootPosition.Value; }
	}
	
	protected Vector3 MatchTargetRootPosition
	{
		get { return m_vecMatchTargetRootPosition.Value; }
	}
	
	protected Quaternion MatchTargetRotation
	{
		get { return m_quatMatchTargetRotation; }
		set { m_quatMatchTargetRotation = value; }
	}
	
	public bool IsInterruptable
	{
		get { return m_bInterruptable; }
	}
	
	public void Init(System.Action cEnter, System.Action cExecute, System.Action cExit)
	{
		base.Init(cEnter, cExecute, cExit);
	}
	
	/// <summary>
	/// Protected, so only derived classes set up the state table; it maps each SMStates id to its
	/// JAWState and names the starting state.
	/// </summary>
	protected void Init(Dictionary<SMStates, JAWState> dictStates, SMStates eInitialState)
	{
		base.Init(dictStates, eInitialState);
	}
	
	//-----------------------------------
    // Method:  Awake
    // Summary: Do initialisation.
    //-----------------------------------
    public override void Awake()
	{
		// Keeps an Animator that is already assigned and only searches this GameObject otherwise;
		// the field stays null if there is none, and the null checks elsewhere allow that.
		if (m_cAnimator == null)
		{
			m_cAnimator = GetComponent<Animator>();
		}
		
		// Runs after the lookup, so the Animator field is already set while base initialisation
		// runs.
		base.Awake();
	}
	
	//------------------------------------------------
    // Method:  Update
    // Summary: Do some processing each frame.
    //------------------------------------------------
    public override void Update()
	{
		base.Update();
	}
	
	//------------------------------------------------
    // Method:  LateUpdate
    // Summary: Update Animator State Info.
    //------------------------------------------------
    public virtual void LateUpdate()
	{
		// Because LateUpdate runs after the frame's animation update, these values match this
		// frame, while code in Update still sees last frame's values.
		if (m_cAnimator != null)
		{
			m_cCurrentStateInfo = m_cAnimator.GetCurrentAnimatorStateInfo(0);	// 0 for base layer
			// The next state info only carries meaningful data while the base layer is in a
			// transition.
			m_cNextStateInfo = m_cAnimator.GetNextAnimatorStateInfo(0);
		}
	}
	
	public override void SetState(System.Action cEnter, System.Action cExecute, System.Action cExit)
	{
		// Both flags are reset before the base call, so anything the base switch triggers sees
		// them as false and may set them again.
		m_bTargetMatchPositionSet = false;
		m_bInterruptable = false;

		base.SetState(cEnter, cExecute, cExit);
	}
	
	public override void SetState(SMStates eState, bool bReEntrantState = false, bool bIgnoreQueue = false)
	{
		m_bTargetMatchPositionSet = false;
		m_bInterruptable = false;
		
		base.SetState(eState, bReEntrantState, bIgnoreQueue);
	}
	
	/// <summary>
	/// Gives a re-initialised machine the same clean flags as a normal state switch.
	/// </summary>
	public override void ReInitStateMachine(SMStates eState)
	{
		m_bTargetMatchPositionSet = false;
		m_bInterruptable = false;
		
		base.ReInitStateMachine(eState);
	}

	//------------------------------------------
	// Method:		Interruptable
	// Description:	mark the animation interruptable
	//------------------------------------------
	private void Interruptable()
	{
		m_bInterruptable = true;
	}

	//-----------------------------------
	// Method:		NonInterruptable
	// Description:	mark the animation non-interruptable
	//------------------------------------------
	private void NonInterruptable()
	{
		m_bInterruptable = false;
	}
	
	// -------------------------------------------------------------
	// Method:	PauseObject
	// Summary: Handles pausing of the ScriptedObject.
	// -------------------------------------------------------------
	override public void PauseObject()
	{
		// The pause record is created lazily; the as-cast below gives null unless m_cPauseState
		// holds a StateDrivenPauseState.
		if(m_cPauseState == null)
			m_cPauseState = new StateDrivenPauseState();
		
		StateDrivenPauseState pauseState = m_cPauseState as StateDrivenPauseState;
		
		if( m_cAnimator != null )
		{
			// The speed is saved before zeroing: for example, a speed of 1.5 is stored, set to 0,
			// and UnPauseObject writes 1.5 back.
			pauseState.m_fAnimatorSpeed = m_cAnimator.speed;
			m_cAnimator.speed = 0.0f;
		}
		
		base.PauseObject();
	}
	
	// -------------------------------------------------------------
	// Method:	UnPauseObject
	// Summary: Handles unpausing of the ScriptedObject.
	// -------------------------------------------------------------
	override public void UnPauseObject()
	{
		// Needs PauseObject to have run first, so that m_cPauseState holds the speed to put back.
		StateDrivenPauseState pauseState = m_cPauseState as StateDrivenPauseState;
		
		if( m_cAnimator != null )
		{
			m_cAnimator.speed = pauseState.m_fAnimatorSpeed;
		}

		base.UnPauseObject();
	}
	
	// -------------------------------------------------------------
	// Method:	StoreState
	// Summary: Store this ScriptedObject's state in the parent state
	//			class
	// -------------------------------------------------------------
	override public bool StoreState()
	{
		// The save record is created on first use; the cast below expects it to be a
		// StateDrivenObjectState.
		if (ObjectState == null)
			ObjectState = new StateDrivenObjectState();
		
		StateDrivenObjectState state = ObjectState as StateDrivenObjectState;

		state.m_savedApplyAnimatorDelta = m_bApplyAnimatorDelta;
		state.m_savedMatchTargetHandPosition = m_vecMatchTargetHandPosition;
		state.m_savedMatchTargetHandRotation = m_vecMatchTargetHandRotation;
		state.m_savedMatchTargetFootPosition = m_vecMatchTargetFootPosition;
		state.m_savedMatchTargetRootPosition = m_vecMatchTargetRootPosition;
		state.m_savedMatchTargetRotation = m_quatMatchTargetRotation;
		state.m_savedMatchTargetAvatarTarget = m_eMatchTargetAvatarTarget;
		state.m_savedTargetMatchPositionSet = m_bTargetMatchPositionSet;
		state.m_savedInterruptable = m_bInterruptable;
		// Animator state is captured only while the object is active; an inactive object passes
		// null in place of the Animator.
		if (Active)
			state.m_cSavedAniamtorState = Savable.SaveAnimatorState(m_cAnimator);
		else
			state.m_cSavedAniamtorState = Savable.SaveAnimatorState(null);
		
		// The base fields are stored after this class's own fields, and the method returns true in
		// every case.
		base.StoreState ();
		
		return true;
	}

	// -------------------------------------------------------------
	// Method:	RestoreState
	// Summary: Sets this ScriptedObject to the state stored in the
	//			parent state class
	// -------------------------------------------------------------
	override public void RestoreState(bool bForceRestore=false)
	{
		// Unless forced, objects that reset on level load skip the whole restore and keep their
		// fresh scene values.
		if (!bForceRestore && WillResetOnLevelLoad())
			return;
		
		StateDrivenObjectState state = ObjectState as StateDrivenObjectState;
			
		// The base restore runs first, and position and rotation are applied again at the end, so
		// the saved transform is set last.
		base.RestoreState (bForceRestore);
		
		m_bApplyAnimatorDelta = state.m_savedApplyAnimatorDelta;
		m_vecMatchTargetHandPosition = state.m_savedMatchTargetHandPosition;
		m_vecMatchTargetHandRotation = state.m_savedMatchTargetHandRotation;
		m_vecMatchTargetFootPosition = state.m_savedMatchTargetFootPosition;
		m_vecMatchTargetRootPosition = state.m_savedMatchTargetRootPosition;
		m_quatMatchTargetRotation = state.m_savedMatchTargetRotation;
		m_eMatchTargetAvatarTarget = state.m_savedMatchTargetAvatarTarget;
		m_bTargetMatchPositionSet = state.m_savedTargetMatchPositionSet;
		m_bInterruptable = state.m_savedInterruptable;
		
		// if active, need to restore the state info right away to play correctly
		if(Active)
			Savable.RestoreAnimatorState(state.m_cSavedAniamtorState, ref m_cAnimator);
		
		// should be in base class
		transform.position = ObjectState.position;
		// ObjectState.rotation holds Euler angles in degrees, which are turned back into a
		// quaternion here.
		transform.rotation = Quaternion.Euler (ObjectState.rotation);
	}

	/// <summary>
	/// Refreshing the saved state is a full StoreState, with its result passed on.
	/// </summary>
	public override bool UpdateState()
	{
		return StoreState();
	}

	/// <summary>
	/// Adds the animator speed from before the pause to the base pause record.
	/// </summary>
	protected class StateDrivenPauseState : ScriptedObject.ScriptedObjectPauseState
	{
		public float m_fAnimatorSpeed;
	}
	
	public class StateDrivenObjectState : JAWStateMachine.StateMachineObjectState
	{
		// version number
		const int nVersion = 0;
		
		public bool m_savedApplyAnimatorDelta;
		public Vector3? m_savedMatchTargetHandPosition;
		public Quaternion? m_savedMatchTargetHandRotation;
		public Vector3? m_savedMatchTargetFootPosition;
		public Vector3? m_savedMatchTargetRootPosition;
		public Quaternion m_savedMatchTargetRotation;
		public AvatarTarget m_savedMatchTargetAvatarTarget;
		public bool m_savedTargetMatchPositionSet;
		public bool m_savedInterruptable;
		
		public AnimatorState m_cSavedAniamtorState;
		
		public StateDrivenObjectState()
		{
			
		}
		
		/// <summary>
		/// Clone copies through this constructor; base(state) copies the inherited fields before
		/// the ones below.
		/// </summary>
		public StateDrivenObjectState(StateDrivenObjectState state) : base(state)
		{
			m_savedApplyAnimatorDelta = state.m_savedApplyAnimatorDelta;
			m_savedMatchTargetHandPosition = state.m_savedMatchTargetHandPosition;
			m_savedMatchTargetHandRotation = state.m_savedMatchTargetHandRotation;
			m_savedMatchTargetFootPosition = state.m_savedMatchTargetFootPosition;
			m_savedMatchTargetRootPosition = state.m_savedMatchTargetRootPosition;
			m_savedMatchTargetRotation = state.m_savedMatchTargetRotation;
			m_savedMatchTargetAvatarTarget = state.m_savedMatchTargetAvatarTarget;
			m_savedTargetMatchPositionSet = state.m_savedTargetMatchPositionSet;
			m_savedInterruptable = state.m_savedInterruptable;
			
			m_cSavedAniamtorState = state.m_cSavedAniamtorState;
		}
		
		public override ScriptedObjectState Clone()
		{
			return new StateDrivenObjectState(this);
		}
		
		/// <summary>
		/// The order of the calls below sets the stream layout, so reordering them or moving
		/// base.IO changes the format of saved data; version 0 goes first.
		/// </summary>
		public override void IO()
		{
			// version number
			int nVersion = 0;
			IOStream.IO(ref nVersion);
			
			IOStream.IO(ref m_savedApplyAnimatorDelta);
			IOStream.IO(ref m_savedMatchTargetHandPosition);
			IOStream.IO(ref m_savedMatchTargetHandRotation);
			IOStream.IO(ref m_savedMatchTargetFootPosition);
			IOStream.IO(ref m_savedMatchTargetRootPosition);
			IOStream.IO(ref m_savedMatchTargetRotation);
			IOStream.IOEnum<AvatarTarget>(ref m_savedMatchTargetAvatarTarget);
			IOStream.IO(ref m_savedTargetMatchPositionSet);
			IOStream.IO(ref m_savedInterruptable);
			
		    App.SaveLoadSystem.IOAnimatorState(ref m_cSavedAniamtorState);
						
			base.IO();
		}
		
		public override SaveLoad.ClassID GetClassID()
		{
			// Tells SaveLoad which record type this is.
			return SaveLoad.ClassID.StateDrivenObjectState;
		}
	}
}
