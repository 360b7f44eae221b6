/*
 * Drives a throwable rock through two physics states, dormant and flight, on top of the PickUp
 * base. Awake registers both states with the state machine. Start picks the first state from
 * whether the rock was thrown or dropped from a bag, and Throw switches to flight and resets the
 * counters. While thrown, the rock is destroyed once its break-up timer passes m_breakUpDelay or
 * its collisions exceed m_numBounces, and OnDestroy then spawns the dissolve effect. The bounce
 * count and timer are saved and restored alongside the base pickup state.
 */
using UnityEngine;
using System.Collections.Generic;
using static SaveLoad;

public class Rock : PickUp
{
	/// <summary>
	/// Number of collisions a thrown rock survives; with 2, the third collision destroys it.
	/// </summary>
	public int m_numBounces;
	private int  m_bounces;
	/// <summary>
	/// Set only right before a break-up destruction, from bounces or timeout, so OnDestroy spawns
	/// the dissolve effect for break-ups and not for other destruction.
	/// </summary>
	private bool m_playBreakUp;
	public GameObject m_dissolveEffect;

	public float m_breakUpDelay;
	private float m_breakUpTimer;

	public override void Awake()
    {
		m_cTrail = GetComponent< TrailRenderer >();
		
		base.Awake();
		
        // Flight is the initial state here; Start may switch to dormant once the spawn flags are
        // known.
        Dictionary<JAWStateMachine.SMStates, JAWState> dictionary = new Dictionary<JAWStateMachine.SMStates, JAWState>( MyStateMachineComparer.Instance );
		dictionary.Add( JAWStateMachine.SMStates.RockFlight, new JAWState( FlightEnter, FlightExecute, FlightExit ) );
        dictionary.Add( JAWStateMachine.SMStates.RockDormant, new JAWState( DormantEnter, DormantExecute, DormantExit ) );
        Init( dictionary, JAWStateMachine.SMStates.RockFlight );		
    }

    public override void Start()
    {
		// A rock already thrown keeps its current state; otherwise bag drops start in flight and
		// placed rocks rest dormant.
		if(!m_bThrown)
		{
			if(m_spawnedFromBag)
				ReInitStateMachine(JAWStateMachine.SMStates.RockFlight);
			else
				ReInitStateMachine(JAWStateMachine.SMStates.RockDormant);
		}
		base.Start();
    }

	public override void Update()
	{
		// A bag-spawned rock switches to dormant once no Ballistic component remains on it, and
		// the flag is cleared so this happens only once.
		if (!GetComponent<Ballistic>() && m_spawnedFromBag)
		{
			SetState(JAWStateMachine.SMStates.RockDormant);
			m_spawnedFromBag = false;
		}
		if (m_bThrown)
		{
			m_breakUpTimer += Time.deltaTime;
			if(m_breakUpTimer > m_breakUpDelay)
			{
				// Destroy takes effect after the current frame's updates, so setting m_playBreakUp
				// on the next line still reaches OnDestroy.
				Destroy(gameObject);
				m_playBreakUp = true;
			}
		}
		base.Update();
	}
	
	public override void Throw(Vector3 velocity)
	{
		m_cThrowParticle.Play();
		SetState(JAWStateMachine.SMStates.RockFlight);
		// Resetting both counters gives a picked-up rock a full bounce and time allowance each
		// time it is thrown.
		m_bounces = 0;
		m_breakUpTimer = 0;
		base.Throw(velocity);
	}
	
	public override void OnCollisionEnter(Collision cCollision)
	{
		// The impact sound plays on every collision, thrown or not, with the impact speed passed
		// to the sound engine as a parameter.
		AkSoundEngine.SetRTPCValue("thrown_object_velocity", cCollision.relativeVelocity.magnitude);
        AkSoundEngine.PostEvent("Play_thrown_object_rock", this.gameObject);
		
		if(m_bThrown)
		{
			m_bounces++;
			
			if(m_bounces > m_numBounces)
			{
				Destroy(gameObject);
				m_playBreakUp = true;
			}
		}
		
		base.OnCollisionEnter(cCollision);
	}

	public override void OnDestroy()
	{
		if(m_playBreakUp)
		{
			Instantiate(m_dissolveEffect,transform.position,Quaternion.identity);
		}
		base.OnDestroy();
	}
	
	#region Save/Load
	
	public class RockObjectState : PickUpObjectState
	{
		private const int nVersion = 0;
		
		public int m_savedBounces;
		public float m_savedBreakUpTimer;
	
		public RockObjectState() : base() { }
		public RockObjectState( RockObjectState state ) : base( state )
		{
			m_savedBounces      		= state.m_savedBounces;
			m_savedBreakUpTimer   		= state.m_savedBreakUpTimer;
		}
		public override ScriptedObjectState Clone()
		{ 
			return new RockObjectState(this);
		}
		public override void IO()
		{
			// The version number is written first; the order of these IO calls is the stream
			// layout and must stay the same for saving and loading.
			int savedObjectVersion = nVersion;
			IOStream.IO(ref savedObjectVersion);
				
			IOStream.IO(ref m_savedBounces);
			IOStream.IO(ref m_savedBreakUpTimer);
			
			base.IO();
		}
		public override ClassID GetClassID()
		{
			return ClassID.RockObjectState;
		}
	}
	
	public override bool StoreState () 
	{	
		ObjectState = new RockObjectState();
		RockObjectState objectState = ObjectState as RockObjectState;	
		
		objectState.m_savedBounces  		= m_bounces;
		objectState.m_savedBreakUpTimer   	= m_breakUpTimer;
		
		base.StoreState();
		return true;
	}

	public override void RestoreState (bool bForceRestore = false) 
	{
		// Unless forced, objects that reset on level load keep their fresh state and ignore the
		// saved values.
		if( !bForceRestore && WillResetOnLevelLoad() )
			return;
		
		RockObjectState objectState = ObjectState as RockObjectState;
	
		base.RestoreState(false);
		
		m_bounces = objectState.m_savedBounces;
		m_breakUpTimer = objectState.m_savedBreakUpTimer;
	}

	public override bool UpdateState () { return StoreState(); }

	#endregion
	
	#region DORMANT

	void DormantEnter()
	{
		// Dormant rocks are kinematic and ignore collisions, so they stay where they are until the
		// state changes.
		m_cRigidBody.detectCollisions = false;
		m_cRigidBody.isKinematic = true;
	}
	void DormantExecute()
	{
	}
	void DormantExit()
	{
		m_cRigidBody.detectCollisions = true;
		m_cRigidBody.isKinematic = false;
	}
	#endregion
	
	#region FLIGHT

	void FlightEnter()
	{
		m_cRigidBody.detectCollisions = true;
		m_cRigidBody.isKinematic = false;
		EnableTrailRenderer();
	}
	void FlightExecute()
	{
	}
	void FlightExit()
	{
		m_cRigidBody.detectCollisions = false;
		m_cRigidBody.isKinematic = true;
		DisableTrailRenderer();
	}
	#endregion
}
