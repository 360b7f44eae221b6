/*
 * A door runs a two-state machine, open and closed, that drives the animator's bOpen flag, and a
 * lock flag blocks scripted open and close requests. The public Open flag turns false as soon as
 * the closed state is entered. It turns true only once the animator has settled in its Open state.
 * The door also holds transition data for the door it leads to and starts camera transitions in
 * two calls: the pre-enter call disables quick save and the post-enter call enables it again. Save
 * and restore keep Open, Locked and the animator flag.
 */
using System;
using Object = System.Object;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
[AddComponentMenu("Scripts/Mechanical/Door/Door")]
public class Door : JAWStateDriven 
{
    /// <summary>
    /// Chooses the state that Start initialises the machine in.
    /// </summary>
    public enum DoorState
    {
        Open,
        Closed
    };

    /// <summary>
    /// Save record. The animator's bOpen is stored apart from Open because the two differ while the
    /// door is opening.
    /// </summary>
    public class DoorObjectState : JAWStateDriven.StateDrivenObjectState
	{
		private const int nVersion = 0;

		public bool m_savedOpen;
		public bool m_savedLocked;
		public bool m_savedAnimatorOpen;
		
		public DoorObjectState() {}
		private DoorObjectState(DoorObjectState state)
			: base(state)
		{
			this.m_savedOpen   = state.m_savedOpen;
			this.m_savedLocked = state.m_savedLocked;
			this.m_savedAnimatorOpen = state.m_savedAnimatorOpen;
		}
		
		public override ScriptedObjectState Clone()
		{
			return new DoorObjectState(this);
		}
		public override void IO()
		{
			int nVersion = DoorObjectState.nVersion;
			IOStream.IO(ref nVersion);
			IOStream.IO(ref this.m_savedOpen);
			IOStream.IO(ref this.m_savedLocked);
			IOStream.IO(ref this.m_savedAnimatorOpen);
			
			base.IO();
		}
		public override SaveLoad.ClassID GetClassID() { return SaveLoad.ClassID.DoorObjectState; }
	}

	[SerializeField]
	private bool m_bOpen = false;
    /// <summary>
    /// Logical open flag; OpenExecute and ClosedEnter change it. Setting it directly does not move
    /// the animator.
    /// </summary>
    public bool Open 
    { 
        get { return m_bOpen; }
		set { this.m_bOpen = value; }
    }

    [SerializeField]
	private bool m_bLocked = false;
    public bool Locked 
    { 
        get { return m_bLocked; }
		set { this.m_bLocked = value; }
    }

    [SerializeField]
	private DoorState m_eInitialState = DoorState.Open;
    public DoorState InitialState 
	{ 
		get { return this.m_eInitialState; }
		set { this.m_eInitialState = value; }
	}

    [SerializeField]
    private bool m_bExitRight;
    public bool ExitRight
    {
        get { return m_bExitRight; }
		set { this.m_bExitRight = value; }
    }

    /// <summary>
    /// Transform of the paired door; GetConnectingDoor reads its Door component.
    /// </summary>
    [SerializeField]
    private Transform m_cExitPair;
    public Transform ExitPair
    {
        get { return m_cExitPair; }
		set { this.m_cExitPair = value; }
    }

    [SerializeField]
	private Transform m_cToDoorMatchTargetPosition;
    public Transform ToDoorMatchTargetPosition
    {
        get { return this.m_cToDoorMatchTargetPosition; }
		set { this.m_cToDoorMatchTargetPosition = value; }
    }

    [SerializeField]
	private Transform m_cFromDoorPosition;
    public Transform FromDoorPosition
    {
        get { return m_cFromDoorPosition; }
		set { this.m_cFromDoorPosition = value; }
    }
    
    [SerializeField]
	private DynamicCamera.eDoorTransitions m_transition = DynamicCamera.eDoorTransitions.Zoom;
    public DynamicCamera.eDoorTransitions Transition
    {
        get { return this.m_transition; }
		set { this.m_transition = value; }
    }

    /// <summary>
    /// Duration used by a Cut transition in place of the duration argument.
    /// </summary>
    [SerializeField]
	public float m_cutTransitionDuration = 10.0f;

    [SerializeField]
	private float m_transitionDuration = 2.0f;
    public float TransitionDuration
    {
        get { return this.m_transitionDuration; }
		set { this.m_transitionDuration = value; }
    }

    [SerializeField]
	private Transform m_transitionPathSpline;
    public Transform TransitionPathSpline
    {
        get { return this.m_transitionPathSpline; }
		set { this.m_transitionPathSpline = value; }
    }

    [SerializeField]
	private Transform m_transitionLookAtSpline;
    public Transform TransitionLookAtSpline
    {
        get { return this.m_transitionLookAtSpline; }
		set { this.m_transitionLookAtSpline = value; }
    }

    [SerializeField]
	private string m_transitionAnimation;
    public string TransitionAnimation
    {
        get { return this.m_transitionAnimation; }
		set { this.m_transitionAnimation = value; }
    }

    [SerializeField]
	private bool m_reverseAnimation;
    public bool ReverseAnimation
    {
        get { return m_reverseAnimation; }
		set { this.m_reverseAnimation = value; }
    }

    /// <summary>
    /// Returns null when ExitPair is unset or has no Door component.
    /// </summary>
    public Door GetConnectingDoor()
    {
        if(this.ExitPair != null)
        {
            Door connectingDoor = this.ExitPair.GetComponent<Door>();

            if(connectingDoor != null)
            {
                return connectingDoor;
            }
        }

        return null;
    }

    /// <summary>
    /// Disables quick save before the camera moves. Only Zoom, Pan, Cut, SplineAnimation and
    /// PreAnimation start a camera effect here; any other Transition value leaves the camera alone,
    /// but quick save is still disabled. Example: with Cut the position argument is used, but
    /// duration is replaced by m_cutTransitionDuration, which is 10 by default.
    /// </summary>
    public void StartPreEnterCameraTransition(Vector3 position, float duration)
    {
        App.getInstance().DisableQuickSave();

        switch(this.Transition)
        {
        case DynamicCamera.eDoorTransitions.Zoom:
            App.camera.StartDoorZoom();
            break;
        case DynamicCamera.eDoorTransitions.Pan:
            App.camera.StartPan(position, duration);
            break;
        case DynamicCamera.eDoorTransitions.Cut:
            App.camera.StartCut(position, this.m_cutTransitionDuration);
            break;
        case DynamicCamera.eDoorTransitions.SplineAnimation:
            App.camera.StartSplineAnimation(this.TransitionPathSpline, this.TransitionLookAtSpline, duration);
            break;
        case DynamicCamera.eDoorTransitions.PreAnimation:
            App.camera.StartPreAnimation();
            break;
        }
    }

    /// <summary>
    /// Re-enables quick save, pairing with the pre-enter call. Only Ripple and Animation start an
    /// effect here, and in levels whose name contains Monsaic each one first posts an extra camera
    /// sound.
    /// </summary>
    public void StartPostEnterCameraTransition(Vector3 position, float duration)
    {
        App.getInstance().EnableQuickSave();

        switch(Transition)
        {
        case DynamicCamera.eDoorTransitions.Ripple:
            if (App.getInstance().GetCurrentLevelName().Contains("Monsaic"))
                 AkSoundEngine.PostEvent("Play_camera_monsaic_door", gameObject);

            App.camera.StartRipple(position, duration);
            break;
        case DynamicCamera.eDoorTransitions.Animation:
            if (App.getInstance().GetCurrentLevelName().Contains("Monsaic"))
                AkSoundEngine.PostEvent("Play_camera_monsaic_level_transition", gameObject);

            App.camera.StartAnimation(TransitionAnimation, ReverseAnimation);
            break;
        }
    }

    /// <summary>
    /// Lock changes only the flag. It blocks later DoorOpen and DoorClose calls but does not undo a
    /// state already entered.
    /// </summary>
    private void Lock()
	{
		this.m_bLocked = true;
    }

    private void Unlock()
	{
		this.m_bLocked = false;
    }

    private void ToggleLock()
	{
		this.m_bLocked = !this.m_bLocked;
    }

    public void DoorEnter()
    {
		// Forwarded as a scripted event with the Abe event mask.
		ScriptedInputEvent(ScriptedEvent.ScriptedEventMethod.DoorEnter, ScriptedEvent.ScriptedEventMask.Abe);
    }

    public void DoorExit()
    {
		ScriptedInputEvent(ScriptedEvent.ScriptedEventMethod.DoorExit, ScriptedEvent.ScriptedEventMask.Abe);
    }

    public void DoorOpen()
    {
        // Open stays false while the door is still animating open, so repeated calls during that
        // time pass this check and call SetState(DoorOpen) again.
        if(!this.Locked && !this.Open)
		{
			SetState(JAWStateMachine.SMStates.DoorOpen);
		}
    }

    public void DoorClose()
    {
        // A door still animating open has Open false, so it cannot be closed until OpenExecute has
        // set Open.
        if(!this.Locked && this.Open)
		{
			SetState(JAWStateMachine.SMStates.DoorClosed);
		}
    }

    public void DoorUnlock()
    {
        Unlock();
    }

    public void DoorLock()
    {
        Lock();
    }

    public void DoorToggleLock()
    {
        ToggleLock();
    }
	
	public override void Start()
	{
		// The state table is built first; base.Start then runs before Init picks the initial
		// state.
		Dictionary<JAWStateMachine.SMStates, JAWState> dictStates = new Dictionary<JAWStateMachine.SMStates, JAWState>(MyStateMachineComparer.Instance) 
		{ 
			{ JAWStateMachine.SMStates.DoorOpen, new JAWState(OpenEnter, OpenExecute, OpenExit) },
			{ JAWStateMachine.SMStates.DoorClosed, new JAWState(ClosedEnter, ClosedExecute, ClosedExit) }
		};

        base.Start();

        // With Open, the machine starts in DoorOpen, whose enter sets bOpen and whose execute sets
        // Open once the animation settles.
        switch(m_eInitialState)
		{
			case DoorState.Open:
                Init(dictStates, JAWStateMachine.SMStates.DoorOpen);
				break;
			case DoorState.Closed:
                Init(dictStates, JAWStateMachine.SMStates.DoorClosed);
				break;
		}
	}
	
	public override bool StoreState()
	{
		this.ObjectState = new DoorObjectState();
		DoorObjectState doorState = this.ObjectState as DoorObjectState;
		doorState.m_savedOpen = this.Open;
		doorState.m_savedLocked = this.Locked;
		// The animator flag is read directly so that a door saved mid-animation restores with the
		// same target pose.
		doorState.m_savedAnimatorOpen = this.m_cAnimator.GetBool("bOpen");
		base.StoreState();
		
		return true;
	}
	public override void RestoreState(bool bForceRestore = false)
	{
		// Unless forced, doors that reset on level load ignore the saved record.
		if(!bForceRestore && this.WillResetOnLevelLoad() == true)
		{
			return;
		}
		
		DoorObjectState doorState = this.ObjectState as DoorObjectState;
		
		base.RestoreState(false);
		this.Open = doorState.m_savedOpen;
		this.Locked = doorState.m_savedLocked;
		this.m_cAnimator.SetBool("bOpen", doorState.m_savedAnimatorOpen);
	}
	public override bool UpdateState()
	{
		return StoreState();
	}
	
	private void ClosedEnter()
	{
		// Closing clears Open at once, whereas opening sets it only after the animation.
		this.Open = false;
		this.m_cAnimator.SetBool("bOpen", false);
	}
	private void ClosedExecute()
	{

	}
	private void ClosedExit()
	{
	}
	
	private void OpenEnter()
	{
		this.m_cAnimator.SetBool("bOpen", true);
	}
	private void OpenExecute()
	{
		// Open is set only when the animator is outside a transition on layer 0 and its current
		// state hash matches Base Layer.Open; that hash is recomputed on every call.
		if (!this.Open)
		{
			if (!this.m_cAnimator.IsInTransition(0))
			{
				if (this.m_cCurrentStateInfo.nameHash == Animator.StringToHash("Base Layer.Open"))
				{
					this.Open = true;
				}
			}
		}
	}
	private void OpenExit()
	{
	}
}
