/*
 * Falling meat or rock that starts with a random spin and a downward velocity. Each frame it tests
 * its collider bounds against every character, death plane and damage trigger, and calls Explode
 * on any overlap. Explode chooses the sounds, screen shake, vibration and gibs by type, by what
 * was hit and by whether the object is on screen, then destroys the object. A whoosh plays once,
 * the first time it appears in Abe's camera.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class MeatFall : ScriptedObject
{
	public float fYVelocity = 1.0f;
	public float m_fMinTorque = 0.0f;
	public float m_fMaxTorque = 2000.0f;
    bool m_whooshed = false;
    bool m_impacted = false;

	public enum type
	{
		meat,
		rock,
	};
	/// <summary>
	/// A default-constructed enum holds its first member, so the type defaults to meat.
	/// </summary>
	public type m_type = new type();
	public GameObject m_cMeatExplosion;
	public GameObject m_cRockExplosion;

	private void	Awake()
	{
		// Each axis gets a random angle in 0 to 359 degrees. Each torque axis is drawn
		// independently from m_fMinTorque to m_fMaxTorque.
		Vector3 randomEulers = new Vector3(Random.Range(0f,359f),Random.Range(0f,359f),Random.Range(0f,359f));
		transform.rotation = Quaternion.Euler(randomEulers);
		rigidbody.velocity = new Vector3( 0.0f, -fYVelocity, 0.0f );
		rigidbody.AddTorque(new Vector3(Random.Range(m_fMinTorque,m_fMaxTorque),Random.Range(m_fMinTorque,m_fMaxTorque),Random.Range(m_fMinTorque,m_fMaxTorque)));

		// A tracker is added only when none is present, so the sound events posted on this object
		// have one.
		if (!GetComponent<AkGameObjectTracker>())
		{
			gameObject.AddComponent<AkGameObjectTracker>();
		}
	}

	private bool IsVisible()
	{
		Vector3	cTop = transform.position;
		Vector3	cBottom = transform.position;
		// The scale vector's magnitude sets the size used. For example, radius 0.5 at scale
		// (1,1,1) gives 0.5 × √3 ≈ 0.87.
		float	fRadius = (GetComponent<SphereCollider>().radius * transform.localScale).magnitude;
		cTop.y += fRadius;
		cTop.x -= fRadius;
		cBottom.y += fRadius;
		cBottom.x += fRadius;

		Vector3	vViewportTop = App.camera.camera.WorldToViewportPoint( cTop );
		Vector3	vViewportBottom = App.camera.camera.WorldToViewportPoint( cBottom );

        // Viewport 0 to 1 spans the screen. The x tests allow half a screen width of margin on
        // each side, and y must not be below the bottom edge.
        if( vViewportTop.y >= 0.0f && vViewportTop.x >= -0.5f && vViewportBottom.x <= 1.5f )
		{
			return true;
		}

		return false;
	}

	private void Explode( Transform cHit, bool bCharacterHit = false )
	{
		// A character hit always spawns gibs, but shakes the screen only when the object is
		// visible. Death-plane hits play only a sound.
		if( bCharacterHit == true )
		{
			if( IsVisible() == true )
			{
				DoScreenShake();
			}

			DoCollisionGibs();

			if( m_type == type.rock )
			{
				AkSoundEngine.PostEvent("Play_falling_object_rock_character_impact", gameObject);
			}
			else
			{
                AkSoundEngine.PostEvent("Play_Impact_Meat_1", gameObject);
			}
		}
		else if( m_type == type.rock )
		{
			if( cHit.GetComponent<DeathPlane>() != null )
			{
				AkSoundEngine.PostEvent("Play_falling_object_impact_rock", gameObject);
			}
			else
			{
				AkSoundEngine.PostEvent("Play_falling_object_rock_impact_ground", gameObject);
				if( IsVisible() == true )
				{
                    DoScreenShake();
					DoFallingRockHitFloorVibration();
					DoCollisionGibs();
				}
			}
		}
		else
		{
			if( cHit.GetComponent<DeathPlane>() != null )
			{
				AkSoundEngine.PostEvent("Play_falling_object_impact_meat", gameObject);
			}
			else
			{
				AkSoundEngine.PostEvent("Play_falling_object_impact_meat", gameObject);
				if( IsVisible() == true )
				{
                    DoScreenShake();
					DoFallingRockHitFloorVibration();
					DoCollisionGibs();
				}
			}
		}

		// Every path ends here. Destroy is deferred to the end of the frame, so the rest of the
		// current Update still runs.
		Destroy(gameObject);
	}

	private void OnTriggerEnter( Collider cCollider )
	{
		// Characters are ignored here because CheckForCharacterIntersections handles them and also
		// sends damage.
		if( cCollider.gameObject.GetComponent<Character>() != null )
		{
			return;
		}

		Explode( cCollider.transform );
	}
	
	private void Update()
	{
        // The checks run in a fixed order every frame. A character hit damages the character
        // before any death plane or trigger is checked.
        CheckForCharacterIntersections();
        CheckForDeathPlaneIntersections();
        CheckForDamageTriggerIntersections();
        UpdateCharacterCollisions();

        if( m_whooshed == false )
        {
            Vector3 vAbeCameraViewportPoint = App.getInstance().m_AbeCam.camera.WorldToViewportPoint(transform.position);
            // The comparisons are strict, so a point exactly on a screen edge does not trigger the
            // whoosh.
            if( vAbeCameraViewportPoint.x < 1.0 && vAbeCameraViewportPoint.x > 0.0 &&
                vAbeCameraViewportPoint.y < 1.0 && vAbeCameraViewportPoint.y > 0.0 )
            {
                if (m_type == type.rock)
                {
                    AkSoundEngine.PostEvent("Play_falling_object_whoosh_rock", gameObject);
                }
                else
                {
                    AkSoundEngine.PostEvent("Play_falling_object_whoosh_meat", gameObject);
                }
                m_whooshed = true;
            }
        }
	}

	void OnDisable()
	{
		// While gameplay is paused, the object survives being disabled; otherwise disabling it
		// destroys it.
		if( App.getInstance().IsGameplayPaused() )
		{
			return;
		}
		Destroy(gameObject);
	}

	private void DoScreenShake()
	{
		CameraShake cameraShake = Camera.main.GetComponent<CameraShake>();
		if (cameraShake != null)
		{
			cameraShake.Shake(1.0f, 10f, 1f);
		}
	}

	private void DoCollisionGibs()
	{
		if( m_type == type.rock )
		{
			Instantiate( m_cRockExplosion, transform.position, Quaternion.identity );
		}
		else
		{
			Instantiate( m_cMeatExplosion, transform.position, Quaternion.identity );
		}
	}

	private void CheckForCharacterIntersections()
	{
        Bounds myBounds = collider.bounds;
        for (int i = 0; i < Character.m_lstCharacter.Count; ++i)
        {
            Character cCharacter = Character.m_lstCharacter[i];
            if (cCharacter != null && cCharacter.IsActiveInGameplay() == true && cCharacter.Dead == false && 
                cCharacter.CharacterController.enabled && myBounds.Intersects(cCharacter.CharacterController.bounds) == true)
		    {
			    // Damage of 100 is sent before exploding. The loop keeps going, so every
			    // overlapping character that is alive and active is hit in the same frame.
			    Messenger.SendMessage(new TakeDamageMessage(TakeDamageMessage.Types.FallingMeat, 100, 0.0f, transform), cCharacter.transform);
			    Explode(cCharacter.transform, true);
		    }
        }
	}

    private void CheckForDamageTriggerIntersections()
    {
        Bounds myBounds = collider.bounds;
        for (int i = 0; i < DamageTrigger.m_lstDamageTrigger.Count; ++i)
        {
            DamageTrigger cDamageTrigger = DamageTrigger.m_lstDamageTrigger[i];
            if (myBounds.Intersects(cDamageTrigger.collider.bounds) == true)
            {
                Explode(cDamageTrigger.transform);
            }
        }
    }

    private void CheckForDeathPlaneIntersections()
    {
        Bounds myBounds = collider.bounds;
        for( int i = 0; i < DeathPlane.m_lstDeathPlanes.Count; ++i )
        {
            DeathPlane cDeathPlane = DeathPlane.m_lstDeathPlanes[ i ];
            if( myBounds.Intersects( cDeathPlane.collider.bounds ) == true )
            {
                Explode(cDeathPlane.transform);
            }
        }
    }

	private void UpdateCharacterCollisions()
	{
        for (int i = 0; i < Character.m_lstCharacter.Count; ++i)
        {
            Character cCharacter = Character.m_lstCharacter[i];
            // The collider stops colliding with dead characters whose controller object is active,
            // so falling objects pass through bodies.
            if (cCharacter.Dead && cCharacter.CharacterController.gameObject.activeInHierarchy)
            {
                Physics.IgnoreCollision(collider, cCharacter.CharacterController, true);
            }
        }
	}	
	
    public void DoFallingRockHitFloorVibration()
    {
        App.DeviceVibration.StartVibrationEvent(DeviceVibration.VibrationEvents.FallingRockHitFloor);
    }
}
