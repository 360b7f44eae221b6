/*
 * Hanging bag that drops a pickup when Abe touches it. OnTriggerEnter plays a swing animation that
 * matches Abe's facing direction and an impact sound, then starts the Spawn coroutine. After Delay
 * seconds, Spawn creates one object at SpawnPoint and launches it on a ballistic arc to
 * TargetPoint. Spawned and bSpawn together gate retriggering: a new drop starts only when no drop
 * is pending and the last spawned object no longer exists. Save and restore carry both values and
 * restart a pending drop.
 */
using UnityEngine;
using System.Collections.Generic;

public class RockBag : ScriptedObject
{
	/// <summary>
	/// Seconds between the trigger and the actual spawn.
	/// </summary>
	public float            Delay = 1f;
	public Transform        SpawnPoint;
	public Transform        TargetPoint;
	/// <summary>
	/// Value passed to the spawned pickup's Init, chosen per difficulty.
	/// </summary>
	public DifficultyValuesInt m_cPickupsPerDrop;

	private BezierSplineGOController	m_targetPointSplineMarker;	
	private Spawner         m_cSpawner;
	private Transform       Spawned;
	private Animator        m_cAnimator;
	private bool            bSpawn;

	public float m_flightHeight;
	public float m_flightSpeed;

	static int m_nSwingLeftState    = Animator.StringToHash("Base Layer.Swing Left");
	static int m_nSwingRightState   = Animator.StringToHash("Base Layer.Swing Right");

    void Start()
    {
        m_cSpawner = transform.GetComponentInChildren< Spawner >();
		m_cAnimator = transform.GetComponent< Animator >();

		RaycastHit OutHit;
		// Moves TargetPoint straight down onto the floor layer so the arc lands on the ground; if
		// nothing is hit, the point keeps its authored height.
		if( Physics.Raycast( TargetPoint.transform.position, -Vector3.up, out OutHit, Mathf.Infinity, PhysicsMasks.FloorLayerMask ) ) 
		{
			TargetPoint.transform.position = new Vector3( TargetPoint.transform.position.x, OutHit.point.y, TargetPoint.transform.position.z );
		}

		//use spline marker component to give the ballistic something to follow
		m_targetPointSplineMarker = TargetPoint.gameObject.AddComponent<BezierSplineGOController>();
		m_targetPointSplineMarker.Type = BezierSplineGO.BezierSplineGOTypes.character;
		m_targetPointSplineMarker.Search();

		base.Start();
    }

	System.Collections.IEnumerator Spawn()
    {
		yield return new WaitForSeconds(Delay);

		Spawned = m_cSpawner.Spawn(SpawnPoint);
		if(Spawned != null)
		{
			PickUp pickup = Spawned.GetComponent<PickUp>();
			if( pickup != null )
			{
				// Each spawned pickup gets a fresh save ID so it is saved as its own object.
				pickup.m_savable.ID = Savable.generateNewSaveID();
				pickup.Init( false, m_cPickupsPerDrop.GetDifficultyValue(), Vector3.zero );
				pickup.SpawnWithBallistics( SpawnPoint.position, TargetPoint.position, m_flightSpeed, m_flightHeight );
			}
		}

		// Cleared even when the spawner returned nothing, so the bag can trigger again.
		bSpawn = false;
    }

	
    public virtual void OnTriggerEnter(Collider cCollider)
    {
		// Spawned compares equal to null once the earlier drop has been destroyed, so only one
		// drop is live at a time.
		if (cCollider.GetComponent< Abe >() && (Spawned == null) && !bSpawn)
        {
			Abe cAbe = App.abe;
			if (cAbe.FacingRight)
				m_cAnimator.CrossFade(m_nSwingRightState, 0f);
			else
				m_cAnimator.CrossFade(m_nSwingLeftState, 0f);
				
            // Started by name so that RestoreState can cancel it with StopCoroutine("Spawn").
            StartCoroutine("Spawn");
			bSpawn = true;

			// The impact sound is chosen by whether the name of the spawner's Spawned object
			// contains "Rock" or "Meat"; any other name plays no sound.
			if(m_cSpawner.Spawned.name.Contains( "Rock" ))
            	AkSoundEngine.PostEvent("Play_hanging_sack_impact_rock", this.gameObject);
			else if(m_cSpawner.Spawned.name.Contains( "Meat" ))
            	AkSoundEngine.PostEvent("Play_hanging_sack_impact_meat", this.gameObject);
        }
    }
			
	public class RockBagObjectState : ScriptedObjectState
	{
		public int m_savedSpawnedReference;
		public bool m_savedSpawn;

		public RockBagObjectState() : base() { }
		RockBagObjectState( RockBagObjectState state ) : base( state )
		{
			m_savedSpawnedReference = state.m_savedSpawnedReference;
			m_savedSpawn = state.m_savedSpawn;
		}
		public override ScriptedObjectState Clone()
		{ 
			return new RockBagObjectState(this);
		}
	};
	
	#region serialization
	
	public override bool StoreState () 
	{	
		ObjectState = new RockBagObjectState();
		RockBagObjectState objectState = ObjectState as RockBagObjectState;	
		
		objectState.m_savedSpawnedReference = Savable.GetTransformReference( Spawned );
		objectState.m_savedSpawn = bSpawn;
		
		base.StoreState();
		return true;
	}

	public override void RestoreState (bool bForceRestore = false) 
	{
		if( !bForceRestore && WillResetOnLevelLoad() )
			return;
		
		RockBagObjectState objectState = ObjectState as RockBagObjectState;
	
		base.RestoreState(false);
		
		Spawned = Savable.GetTransform( objectState.m_savedSpawnedReference );
		bSpawn = objectState.m_savedSpawn;
		// Cancels any pending drop and, if a drop was in progress when the state was saved,
		// restarts it with the full Delay.
		StopCoroutine( "Spawn" );
		if( bSpawn )
			StartCoroutine( "Spawn" );
	}

	public override bool UpdateState () { return StoreState(); }
	
	#endregion
}
