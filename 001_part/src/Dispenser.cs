/*
 * The Dispenser base saves and restores three things: whether it is activated, the object it last
 * dispensed, and whether its Spawner is enabled. GrenadeDispenser adds a two-state machine on top
 * of it. Setting Activated while idle moves it to the dispense state. That state waits for the
 * animator to play Dispensing and settle back in Idle, then Dispense spawns a grenade through the
 * Spawner and remembers it. While that grenade still exists, later dispenses only play the button
 * sound.
 */
using System;
using Object = System.Object;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Spawner))]
[Serializable]
public class Dispenser : JAWStateDriven 
{
	/// <summary>
	/// Save record for a dispenser. IO handles the version, then the three fields, then the base
	/// fields, always in that order, so the order itself is the stored format.
	/// </summary>
	public class DispenserObjectState : JAWStateDriven.StateDrivenObjectState
	{
		private const int nVersion = 0;

		public bool m_savedActivated;
		public int m_savedDispensedObjectReference;
		public bool m_savedSpawnerEnabled;
		
		public DispenserObjectState() {}
		/// <summary>
		/// Copy constructor used by Clone; base(state) copies the inherited fields first.
		/// </summary>
		private DispenserObjectState(DispenserObjectState state)
			: base(state)
		{
			this.m_savedActivated = state.m_savedActivated;
			this.m_savedDispensedObjectReference = state.m_savedDispensedObjectReference;
			this.m_savedSpawnerEnabled = state.m_savedSpawnerEnabled;
		}
		
		public override ScriptedObjectState Clone()
		{
			return new DispenserObjectState(this);
		}
		public override void IO()
		{
			int nVersion = DispenserObjectState.nVersion;
			IOStream.IO(ref nVersion);
			IOStream.IO(ref this.m_savedActivated);
			IOStream.IO(ref this.m_savedDispensedObjectReference);
			IOStream.IO(ref this.m_savedSpawnerEnabled);
			
			base.IO();
		}
		public override SaveLoad.ClassID GetClassID() { return SaveLoad.ClassID.DispenserObjectState; }
	}

	/// <summary>
	/// Difficulty-dependent value passed as the second argument to Grenade.Init for each spawned
	/// grenade.
	/// </summary>
	public DifficultyValuesInt m_cDispensedCount;

	/// <summary>
	/// Write-only trigger; GrenadeDispenser.IdleExecute reads and clears it.
	/// </summary>
	public bool Activated { set { this.m_bActivated = value; } }
	public Vector3 LaunchVelocity
	{
		get { return this.m_vecLaunchVelocity; }
		set { this.m_vecLaunchVelocity = value; }
	}

	protected Spawner m_cSpawner;
	protected bool m_bActivated = false;
	[SerializeField]
	protected Vector3 m_vecLaunchVelocity;

	/// <summary>
	/// Last object dispensed, saved as a Savable reference number. While it is non-null,
	/// GrenadeDispenser.Dispense spawns nothing new.
	/// </summary>
	protected Transform m_cDispensedObject = null;
	
	public virtual void Dispense() 
	{

	}

	/// <summary>
	/// Runs the base state-machine setup, then caches the Spawner that RequireComponent guarantees
	/// on this object; Dispense and the save code both use it.
	/// </summary>
	public void Init(Dictionary<JAWStateMachine.SMStates, JAWState> dictStates,
		JAWStateMachine.SMStates eInitialState) 
	{
		base.Init(dictStates, eInitialState);
		this.m_cSpawner = GetComponent<Spawner>();
	}

	public override bool StoreState()
	{
		// A fresh record is created on every store, and base.StoreState then adds the inherited
		// fields to it.
		this.ObjectState = new DispenserObjectState();
		DispenserObjectState dispenserState = this.ObjectState as DispenserObjectState;
		dispenserState.m_savedActivated = this.m_bActivated;
		dispenserState.m_savedDispensedObjectReference = Savable.GetTransformReference(this.m_cDispensedObject);
		dispenserState.m_savedSpawnerEnabled = this.m_cSpawner.Enabled;
		base.StoreState();
		
		return true;
	}
	public override void RestoreState(bool bForceRestore = false)
	{
		// Unless forced, objects that reset on level load keep their reset values and ignore the
		// saved record.
		if(!bForceRestore && this.WillResetOnLevelLoad() == true)
		{
			return;
		}
		
		DispenserObjectState dispenserState = this.ObjectState as DispenserObjectState;
		
		base.RestoreState(false);
		this.m_bActivated = dispenserState.m_savedActivated;
		this.m_cDispensedObject = Savable.GetTransform(dispenserState.m_savedDispensedObjectReference);
		this.m_cSpawner.Enabled = dispenserState.m_savedSpawnerEnabled;
	}
	public override bool UpdateState()
	{
		return this.StoreState();
	}
}

public class GrenadeDispenser : Dispenser
{
    public Transform m_cButtonTargetMatch;

	/// <summary>
	/// Animator state hashes compared with m_cCurrentStateInfo.nameHash in DispenseExecute.
	/// </summary>
	private static int m_nIdleState = Animator.StringToHash("Base Layer.Idle");
	private static int m_nDispensingState = Animator.StringToHash("Base Layer.Dispensing");

	public override void Awake()
	{
		base.Awake();

		Dictionary<JAWStateMachine.SMStates, JAWState> dictStates = new Dictionary<JAWStateMachine.SMStates, JAWState>(MyStateMachineComparer.Instance) 
		{ 
			{ JAWStateMachine.SMStates.GrenadeDispenserIdle, new JAWState(IdleEnter, IdleExecute, IdleExit) },
			{ JAWStateMachine.SMStates.GrenadeDispenserDispense, new JAWState(DispenseEnter, DispenseExecute, DispenseExit) },
		};

		Init(dictStates, JAWStateMachine.SMStates.GrenadeDispenserIdle);
	}

	public override void Dispense()
	{
        // The sound plays on every call, even when nothing is spawned below.
        AkSoundEngine.PostEvent("Play_Boom_Machine_Press_Button", gameObject);

		// Unity's == treats a destroyed Transform as null, so a new grenade is allowed once the
		// previous one has been destroyed.
		if(this.m_cDispensedObject == null) 
		{
			Transform cSpawnPoint = this.transform.Find("Spawn Point").transform;

			if (!this.m_cSpawner.Enabled)
			{
				return;
			}

			Transform cNewGrenade = this.m_cSpawner.Spawn(cSpawnPoint);

			//need an ID to register the bullet with the collision manager
			cNewGrenade.GetComponent<Savable>().ID = Savable.generateNewSaveID();

			Grenade cGrenadeScript = cNewGrenade.GetComponent<Grenade>();

			// If the spawned object has no Grenade script, one is added so Init can run.
			if(cGrenadeScript == null)
			{
				cGrenadeScript = cNewGrenade.gameObject.AddComponent<Grenade>();
			}

			cGrenadeScript.Init(true, this.m_cDispensedCount.GetDifficultyValue(), this.LaunchVelocity);
			this.m_cDispensedObject = cNewGrenade;
		}
	}
	
	private void DispenseEnter()
	{
		this.m_cAnimator.SetBool("bDispense", true);
	}
	private void DispenseExecute()
	{
		// Works in two phases split by InStateTransition. First it waits until the animator has
		// settled in Dispensing, then clears bDispense. Next it waits until the animator has
		// settled back in Idle, and only then spawns and returns to the idle state. The grenade
		// therefore appears after the press animation has finished.
		if (!InStateTransition)
		{
			if ((this.m_cCurrentStateInfo.nameHash == m_nDispensingState) &&
				(!this.m_cAnimator.IsInTransition(0)))
			{
				this.m_cAnimator.SetBool("bDispense", false);
				InStateTransition = true;
			}
		}
		else
		{
			if ((this.m_cCurrentStateInfo.nameHash == m_nIdleState) &&
				(!this.m_cAnimator.IsInTransition(0)))
			{
				Dispense();
				SetState(JAWStateMachine.SMStates.GrenadeDispenserIdle);
			}
		}

	}
	private void DispenseExit()
	{

	}

	private void IdleEnter()
	{

	}
	private void IdleExecute()
	{
		// Activation is consumed here; one set gives one dispense cycle, and a set made during the
		// dispense state stays pending until the machine is idle again.
		if (this.m_bActivated)
		{
			SetState(JAWStateMachine.SMStates.GrenadeDispenserDispense);
			this.m_bActivated = false;
        }
    }

    private void IdleExit()
    {

    }
}
