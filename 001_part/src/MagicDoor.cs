/*
 * Drives the sounds of an animated magic door by reading its Animator's current state hash each
 * frame and posting sound-engine events when the door enters or leaves its glow and open states.
 * Entering the open state also arms four countdowns that fire the lock, cylinder and impact sounds
 * at fixed delays. StoreState copies the hashes and countdowns into a MagicDoorObjectState and
 * RestoreState writes them back, so a reload resumes a countdown where it stopped.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

[SerializeInFile]
public class MagicDoor : ScriptedObject
{
	public MagicDoor()
	{
	}

	/// <summary>
	/// Hashes of full "Base Layer.&lt;state&gt;" paths, compared in Update against the nameHash of
	/// layer 0's current state.
	/// </summary>
	private static int stateDoorOff					= Animator.StringToHash("Base Layer.Magic_Door_Off");
	private static int stateDoorOpen				= Animator.StringToHash("Base Layer.Magic_Door_Open");
	private static int stateDoorClose				= Animator.StringToHash("Base Layer.Magic_Door_Close");
	private static int stateIdle					= Animator.StringToHash("Base Layer.Idle");
	private static int stateDoorScrabOn				= Animator.StringToHash("Base Layer.Magic_Door_Scrab_On");
	private static int stateDoorScrabOff			= Animator.StringToHash("Base Layer.Magic_Door_Scrab_Off");
	private static int stateDoorParaOn				= Animator.StringToHash("Base Layer.Magic_Door_Paramite_On");
	private static int stateDoorParaOff				= Animator.StringToHash("Base Layer.Magic_Door_Paramite_Off");
	
	/// <summary>
	/// Delays in seconds after entering the open state. Each countdown runs on its own, so the four
	/// sounds follow at 2.0, 2.7, 3.5 and 8.0 s.
	/// </summary>
	private static float delayLowerLockSound		= 2.0f;
	private static float delayUpperLockSound		= 2.70f;
	private static float delayCylinderSound			= 3.50f;
	private static float delayImpactSound			= 8.00f;
	
	private Animator	anim;
	private int 		curState;
	private int			prevState;
	
	private float		lowerLockTime;
	private float		upperLockTime;
	private float		cylinderTime;
	private float		impactTime;
	
	private void Start()
	{
		// Update reads anim without a null check, so an Animator must be on the same object.
		anim = GetComponent<Animator>();
		base.Start();
	}

	private void Update()
	{
		AnimatorStateInfo stateInfo = anim.GetCurrentAnimatorStateInfo(0);
		curState = stateInfo.nameHash;
		
		// Entry and exit are detected by comparing against last frame's hash. Because of the
		// else-if chain, at most one of these events is posted per frame, and the first matching
		// test wins.
		if(prevState != stateDoorParaOn && curState == stateDoorParaOn)
		{
			AkSoundEngine.PostEvent("Play_magic_door_glow_paramite", this.gameObject);
		}
		else
		if(prevState == stateDoorParaOn && curState != stateDoorParaOn)
		{
			AkSoundEngine.PostEvent("Stop_magic_door_glow_paramite", this.gameObject);
		}
		else
		if(prevState != stateDoorScrabOn && curState == stateDoorScrabOn)
		{
			AkSoundEngine.PostEvent("Play_magic_door_glow_scrab", this.gameObject);
		}
		else
		if(prevState == stateDoorScrabOn && curState != stateDoorScrabOn)
		{
			AkSoundEngine.PostEvent("Stop_magic_door_glow_scrab", this.gameObject);
		}
		else
		if(prevState != stateDoorOpen && curState == stateDoorOpen)
		{
			AkSoundEngine.PostEvent("Play_magic_door_open_glow", this.gameObject);
			
			// Re-entering the open state re-arms all four countdowns from full, even if some are
			// still running.
			lowerLockTime = delayLowerLockSound;
			upperLockTime = delayUpperLockSound;
			cylinderTime = delayCylinderSound;
			impactTime = delayImpactSound;
		}
		
		// Each countdown drops by the frame time and fires once when it reaches zero, then is
		// pinned at 0 so this test stays false. At 60 fps, the lower lock sound comes about 120
		// frames after opening.
		if(lowerLockTime > 0.0f)
		{
			lowerLockTime -= Time.deltaTime;
			if(lowerLockTime <= 0.0f)
			{
				lowerLockTime = 0.0f;
				AkSoundEngine.PostEvent("Play_magic_door_open_lower_lock", this.gameObject);
			}
		}
		
		if(upperLockTime > 0.0f)
		{
			upperLockTime -= Time.deltaTime;
			if(upperLockTime <= 0.0f)
			{
				upperLockTime = 0.0f;
				AkSoundEngine.PostEvent("Play_magic_door_open_upper_lock", this.gameObject);
			}
		}
		
		if(cylinderTime > 0.0f)
		{
			cylinderTime -= Time.deltaTime;
			if(cylinderTime <= 0.0f)
			{
				cylinderTime = 0.0f;
				AkSoundEngine.PostEvent("Play_magic_door_open_cylinder", this.gameObject);
			}
		}
		
		if(impactTime > 0.0f)
		{
			impactTime -= Time.deltaTime;
			if(impactTime <= 0.0f)
			{
				impactTime = 0.0f;
				AkSoundEngine.PostEvent("Play_magic_door_open_impact", this.gameObject);
			}
		}

		// Saved after all comparisons, so the next frame treats this frame's state as the previous
		// one.
		prevState = curState;
	}

	public void DoMagicDoorOpenVibration()
	{
		App.DeviceVibration.StartVibrationEvent(DeviceVibration.VibrationEvents.BigFaceDoorOpen);
	}

	public class MagicDoorObjectState : ScriptedObjectState
	{
		private const int nVersion = 0;

		public AnimatorState	m_cSavedAnimatorState;
		public int				m_nSavedCurState;
		public int				m_nSavedPrevState;
		
		public float			m_fSavedLowerLockTime;
		public float			m_fSavedUpperLockTime;
		public float			m_fSavedCylinderTime;
		public float			m_fSavedImpactTime;

		public MagicDoorObjectState()
		{
		}
		
	    private MagicDoorObjectState(MagicDoorObjectState state) : base(state)
	    {
			m_cSavedAnimatorState 	= state.m_cSavedAnimatorState;
			
			m_nSavedCurState 		= state.m_nSavedCurState;
			m_nSavedPrevState 		= state.m_nSavedPrevState;
			
			m_fSavedLowerLockTime 	= state.m_fSavedLowerLockTime;
			m_fSavedUpperLockTime 	= state.m_fSavedUpperLockTime;
			m_fSavedCylinderTime 	= state.m_fSavedCylinderTime;
			m_fSavedImpactTime 		= state.m_fSavedImpactTime;
	    }

		public override ScriptedObjectState Clone()
		{
			return new MagicDoorObjectState(this);
		}

		/// <summary>
		/// The version number is streamed first, then these fields in this order, then the base
		/// state. This order is the stream layout.
		/// </summary>
		public override void IO()
		{
			int nVersion = 0;
			IOStream.IO(ref nVersion);

			App.SaveLoadSystem.IOAnimatorState(ref m_cSavedAnimatorState);
			
			IOStream.IO(ref m_nSavedCurState);
			IOStream.IO(ref m_nSavedPrevState);
			
			IOStream.IO(ref m_fSavedLowerLockTime);
			IOStream.IO(ref m_fSavedUpperLockTime);
			IOStream.IO(ref m_fSavedCylinderTime);
			IOStream.IO(ref m_fSavedImpactTime);

			base.IO();
		}

		public override SaveLoad.ClassID GetClassID() { return SaveLoad.ClassID.MagicDoorObjectState; }
	}

	public override bool StoreState()
	{
		// Each call builds a fresh state object that replaces the previous ObjectState.
		ObjectState = new MagicDoorObjectState();
		MagicDoorObjectState objectState = ObjectState as MagicDoorObjectState;

		objectState.m_cSavedAnimatorState = Savable.SaveAnimatorState(anim);
		
		objectState.m_nSavedCurState = curState;
		objectState.m_nSavedPrevState = prevState;
		
		objectState.m_fSavedLowerLockTime = lowerLockTime;
		objectState.m_fSavedUpperLockTime = upperLockTime;
		objectState.m_fSavedCylinderTime = cylinderTime;
		objectState.m_fSavedImpactTime = impactTime;

		base.StoreState();
		return true;
	}

	public override void RestoreState(bool bForceRestore = false)
	{
		MagicDoorObjectState objectState = ObjectState as MagicDoorObjectState;
		
		// Skipped when the object resets on level load, unless the caller forces the restore.
		if (!bForceRestore && WillResetOnLevelLoad())
			return;
			
		// Stops every sound on this object before state is rolled back. Because prevState is
		// restored as well, Update sees no fresh entry into the current state and posts no new
		// Play event for it, though pending countdowns still fire.
		AkSoundEngine.StopAll(this.gameObject);

		base.RestoreState(true);

		Savable.RestoreAnimatorState(objectState.m_cSavedAnimatorState, ref anim);
		
		curState 			= objectState.m_nSavedCurState;
		prevState 			= objectState.m_nSavedPrevState;
		
		lowerLockTime 	= objectState.m_fSavedLowerLockTime;
		upperLockTime 	= objectState.m_fSavedUpperLockTime;
		cylinderTime 	= objectState.m_fSavedCylinderTime;
		impactTime 		= objectState.m_fSavedImpactTime;
	}

	public override bool UpdateState()
	{
		return this.StoreState();
	}
}
