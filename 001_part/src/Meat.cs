/*
 * Throwable meat built on a two-state machine. In Dormant the body is kinematic with collisions
 * off; in Flight it is simulated. A static list tracks every live piece and caps how many exist
 * when one is thrown. Each frame the piece is allowed to be picked up only once its rigidbody
 * sleeps.
 */
using System.Collections.Generic;
using UnityEngine;

public class Meat : PickUp
{
    /// <summary>
    /// Every instance adds itself in Awake and removes itself in OnDestroy, oldest first. 32 is
    /// only the starting capacity.
    /// </summary>
    public static List<Meat> m_lstMeat = new List<Meat>(32);

    public List<Transform> m_lstDiners = new List<Transform>();

	/// <summary>
	/// True while at least one diner is registered. AddDiner does not check for duplicates, so a
	/// diner added twice is counted twice.
	/// </summary>
	public bool IsBeingEaten
	{
		get { return (m_lstDiners.Count > 0); }
	}

	public override void Awake()
	{
        m_lstMeat.Add(this);

		base.Awake();

		Dictionary<JAWStateMachine.SMStates, JAWState> myDictionary =
		new Dictionary<JAWStateMachine.SMStates, JAWState>(MyStateMachineComparer.Instance) {
												{ JAWStateMachine.SMStates.MeatFlight,	new JAWState(FlightEnter,	FlightExecute,	FlightExit) },
												{ JAWStateMachine.SMStates.MeatDormant,	new JAWState(DormantEnter,	DormantExecute,	DormantExit) },
											};
		base.Init(myDictionary, JAWStateMachine.SMStates.MeatFlight);
	}
	
	public override void Start ()
	{
        // Meat that has not been thrown starts in Flight if it came from a bag, otherwise it lies
        // Dormant.
        if (m_bThrown == false)
        {
            if (m_spawnedFromBag == true)
            {
                ReInitStateMachine(JAWStateMachine.SMStates.MeatFlight);
            }
            else
            {
                ReInitStateMachine(JAWStateMachine.SMStates.MeatDormant);
            }
        }

		base.Start();
	}

	public override void Update()
	{
        // Once a bag-spawned piece no longer has a Ballistic component, it settles into Dormant
        // and the flag is cleared, so this runs only once.
        if( GetComponent<Ballistic>() == null && m_spawnedFromBag == true )
        {
            SetState(JAWStateMachine.SMStates.MeatDormant);
            m_spawnedFromBag = false;
        }

        // Sleeping meat becomes pickable unless it was thrown and Abe is still inside its pickup
        // range. Moving again makes it unpickable.
        if( m_bCanBePickedUp == false && rigidbody.IsSleeping() == true )
        {
            if( m_bThrown == false || m_cPickupRange.Contains(App.abe.transform.position) == false )
            {
                m_bCanBePickedUp = true;
            }
        }
        else if( m_bCanBePickedUp == true && rigidbody.IsSleeping() == false )
        {
            m_bCanBePickedUp = false;
        }

		base.Update();
	}

    public override void Throw(Vector3 velocity)
    {
        // The limit is checked before this throw. The thrown piece is already in the list from
        // Awake, so it counts toward the total.
        ProcessMeatLimit();

        m_cThrowParticle.Play();
        SetState(JAWStateMachine.SMStates.MeatFlight);
        base.Throw(velocity);
    }

    public override void OnDestroy()
    {
        // This keeps the static list in step with destroyed objects. ProcessMeatLimit relies on it
        // to drop the destroyed oldest piece.
        if (m_lstMeat.Contains(this) == true) m_lstMeat.Remove(this);

        base.OnDestroy();
    }

	public override void OnCollisionEnter(Collision cCollision)
    {
        m_cThrowParticle.Stop();
        AkSoundEngine.SetRTPCValue("thrown_object_velocity", cCollision.relativeVelocity.magnitude);
        AkSoundEngine.PostEvent("Play_thrown_object_meat", gameObject);

		base.OnCollisionEnter(cCollision);
	}

	public void AddDiner(Transform cDiner)
	{
		m_lstDiners.Add(cDiner);
	}

    private void ProcessMeatLimit()
    {
        // At most one piece is handled per throw. For example, with a limit of 3 and 4 listed, the
        // oldest is destroyed and then leaves the list through OnDestroy. If it is being eaten, it
        // stays in the world and is only removed from the list.
        if (m_lstMeat.Count > LevelSettings.getInstance().m_nMaxNumberOfMeat)
        {
            if (m_lstMeat[0].IsBeingEaten == false)
            {                
			    Destroy(m_lstMeat[0].gameObject);
            }
            else
            {
                m_lstMeat.RemoveAt(0);
            }
        }
    }

	private void DormantEnter()
	{
		m_cRigidBody.detectCollisions = false;
		m_cRigidBody.isKinematic = true;
	}

	private void DormantExecute()
	{
        // While resting on the ground without a spline, it asks the spline controller to search
        // again every frame.
        if (OnGround == true && SmartSplineController.BezierSplineGO == null)
		{
			m_cSmartSplineController.Search( true );
		}
	}

	private void DormantExit()
	{
		m_cRigidBody.detectCollisions = true;
		m_cRigidBody.isKinematic = false;
	}

	private void FlightEnter()
	{
		m_cRigidBody.detectCollisions = true;
		m_cRigidBody.isKinematic = false;
	}

	private void FlightExecute()
	{
		//nothing
	}

	private void FlightExit()
	{
		m_cRigidBody.detectCollisions = false;
		m_cRigidBody.isKinematic = true;
	}
}
