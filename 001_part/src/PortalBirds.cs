/*
 * Owns the flock of PortalBird children found in Awake, spins them on a circle each frame while
 * flownAway is false, and fans commands out to every bird. The two flags track the flock:
 * flownAway stops the circling layout, and isFlying marks birds in transit. StartCirlcing and
 * SnapAway check both flags, so repeated calls from individual birds take effect once. The save
 * methods return one list per field in m_birds order, and restoreBirds reads them back by the same
 * index.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Scripts/Portal/Birds")]
public class PortalBirds : MonoBehaviour
{
	private PortalBird[]	m_birds;
	
	private float 			m_spinAngle;
	private float 			m_spinSpeed;

	private float 			m_radius;

	private bool 			m_flownAway;
	private bool			m_isFlying;
	
	public float			m_flightTime;
	
	public float SpinSpeed
	{
		get { return m_spinSpeed; }
		set { m_spinSpeed = value; }
	}

	public float Radius
	{
		get { return m_radius; }
		set { m_radius = value; }
	}

	public bool flownAway
	{
		get { return m_flownAway; }
		set { m_flownAway = value; }
	}

	public bool isFlying
	{
		get { return m_isFlying; }
		set { m_isFlying = value; }
	}
	
	private void Awake()
	{
		m_birds = GetComponentsInChildren<PortalBird>();
		
		m_flownAway = false;
		m_isFlying = false;
	}
	
	private void Update()
	{
		// Spin speed is in radians per second; subtracting 2π keeps the angle from growing without
		// bound.
		m_spinAngle += (m_spinSpeed * Time.deltaTime);
		
		if ( m_spinAngle > (2.0f*Mathf.PI) )
		{
			m_spinAngle -= (2.0f*Mathf.PI);
		}

		// Resetting its own local transform keeps the circle centred on the parent every frame.
		this.transform.localPosition = Vector3.zero;
		this.transform.localRotation = Quaternion.identity;
		
		if (!flownAway)
		{
			int index = 0;
			foreach(PortalBird bird in m_birds)
			{
				// Slots are spaced 60 degrees apart for six birds, circling in the local YZ plane.
				// With radius 2 and spin angle 0, bird 1 sits at angle π/3, giving (0, 1.73, 1).
				float additionalAngle = m_spinAngle + (((float)index) * (Mathf.PI * 2.0f / 6.0f));
	
				bird.transform.localPosition = Vector3.zero;
				bird.transform.localRotation = Quaternion.identity;
				bird.transform.localPosition = new Vector3(0.0f, m_radius * Mathf.Sin(additionalAngle), m_radius * Mathf.Cos(additionalAngle));
				++index;
			}
		}
	}
	
	public void FlyAway()
	{
		if ( !m_flownAway )
		{
			foreach(PortalBird bird in m_birds)
			{
				bird.FlyAway();
			}

			m_flownAway = true;
			m_isFlying = true;

			AkSoundEngine.PostEvent( "Play_Birds_Fly_Off", gameObject );
		}
	}
	
	public void FlyToPlayer()
	{
		// Each bird starts 0.1 seconds after the previous one, so with six birds the last one
		// leaves after 0.5 seconds.
		float timer = 0.0f;
		foreach(PortalBird bird in m_birds)
		{
			bird.FlyToPlayer(timer);
			
			timer += 0.1f;
		}

		m_flownAway = true;
		m_isFlying = true;
	}
	
	public void ComeBack()
	{
		foreach(PortalBird bird in m_birds)
		{
			bird.ComeBack();
		}

		AkSoundEngine.PostEvent( "Play_Birds_Fly_In", gameObject );

		m_flownAway = false;
		m_isFlying = false;
	}
	
	public void Unhide()
	{
		foreach(PortalBird bird in m_birds)
		{
			bird.ComeBack();
		}
		
		m_flownAway = false;
		m_isFlying = true;
	}
	
	public void FlyBack()
	{
		foreach(PortalBird bird in m_birds)
		{
			bird.FlyBack();
		}
		
		m_isFlying = true;
		
		AkSoundEngine.PostEvent( "Play_Birds_Fly_In", this.gameObject );
	}
	
	public void StartCirlcing()
	{
		// Every returning bird calls this on arrival. The first call clears both flags and snaps
		// all birds to their saved circle positions, so later calls do nothing.
		if ( m_flownAway && m_isFlying )
		{
			m_flownAway = false;
			m_isFlying = false;

			foreach(PortalBird bird in m_birds)
			{
				bird.StartCircling();
			}
		}
	}
	
	public void SnapAway()
	{
		// Only acts on a flock that is circling and idle, placing each bird at its fly-away point
		// at once without the flight.
		if ( !m_flownAway && !m_isFlying )
		{
			m_flownAway = true;
			m_isFlying = false;
			
			foreach(PortalBird bird in m_birds)
			{
				bird.SnapAway();
			}
		}
	}
	
	public void Begone()
	{
		foreach(PortalBird bird in m_birds)
		{
			bird.Begone();
		}
		
		m_flownAway = true;
		m_isFlying = false;
	}
	
	public bool gone
	{
		get
		{
			foreach(PortalBird bird in m_birds)
			{
				if ( !bird.gone )
				{
					return false;
				}
			}
			
			return true;
		}
	}

	public void setFlyAwaySpeed(float speed)
	{
		foreach(PortalBird bird in m_birds)
		{
			bird.flyAwaySpeed = speed;
		}
	}

	public void saveCirclePosition()
	{
		foreach(PortalBird bird in m_birds)
		{
			bird.saveCirclePosition();
		}
	}
	
	public List<Vector3> saveBirdPositions()
	{
		List<Vector3> positions = new List<Vector3>();

		foreach(PortalBird bird in m_birds)
		{
			positions.Add(bird.transform.position);
		}

		return positions;
	}

	public List<Vector3> saveBirdCirclePositions()
	{
		List<Vector3> positions = new List<Vector3>();

		foreach(PortalBird bird in m_birds)
		{
			positions.Add(bird.m_savedCirclePosition);
		}

		return positions;
	}

	public List<Vector3> saveBirdAwayPositions()
	{
		List<Vector3> positions = new List<Vector3>();

		foreach(PortalBird bird in m_birds)
		{
			positions.Add(bird.m_flyAwayPosition);
		}

		return positions;
	}

	public List<bool> saveBirdFlownAway()
	{
		List<bool> states = new List<bool>();

		foreach(PortalBird bird in m_birds)
		{
			states.Add(bird.flownAway);
		}

		return states;
	}

	public List<bool> saveBirdFlyingBack()
	{
		List<bool> states = new List<bool>();

		foreach(PortalBird bird in m_birds)
		{
			states.Add(bird.m_flyingBack);
		}

		return states;
	}

	public List<bool> saveBirdActive()
	{
		List<bool> states = new List<bool>();

		foreach(PortalBird bird in m_birds)
		{
			states.Add(bird.gameObject.activeSelf);
		}

		return states;
	}

	/// <summary>
	/// Each list is indexed by the bird's position in m_birds. The lists must therefore come from
	/// this flock's save methods and hold at least one entry per bird, or indexing throws.
	/// </summary>
	public void restoreBirds(List<Vector3> positions, List<Vector3> circlePositions, List<Vector3> awayPositions, List<bool> flownAway, List<bool> flyingBack, List<bool> active)
	{
		int index = 0;
		foreach(PortalBird bird in m_birds)
		{
			bird.transform.position = positions[index];
			bird.m_savedCirclePosition = circlePositions[index];
			bird.m_flyAwayPosition = awayPositions[index];
			bird.flownAway = flownAway[index];
			bird.m_flyingBack = flyingBack[index];
			bird.gameObject.SetActive(active[index]);
			
			++index;
		}
	}
}
