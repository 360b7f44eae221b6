/*
 * Spins an orb around its parent and switches its particle emission on and off. Awake records the
 * configured emission rate and zeroes it, so the orb stays off until On restores that rate.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Portal/Orb")]
public class PortalOrb : MonoBehaviour
{
	public float m_time;
	public float m_radius;
	private float m_defaultEmissionRate;
	
	public ParticleSystem m_particleSystem;

	public float m_speed = 2.0f;
	
	// Public

	public void SetRadius(float radius)
	{
		m_radius = radius;
	}

	// Private
	
	private void Awake()
	{
		m_particleSystem = GetComponent<ParticleSystem>();
		if ( m_particleSystem != null )
		{
			m_defaultEmissionRate = m_particleSystem.emissionRate;
			m_particleSystem.emissionRate = 0.0f;
		}
		
		m_time = 0.0f;
	}
	
	private void Update()
	{
		m_time += Time.deltaTime;

		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		
		// Rotating by m_speed·360·elapsed degrees about local X and then translating by the radius
		// along the rotated Y orbits at m_speed turns per second. Speed 2 after 0.25 seconds gives
		// 180 degrees.
		transform.Rotate(new Vector3(m_speed * 360.0f * m_time, 0.0f, 0.0f));
		transform.Translate(new Vector3(0.0f, m_radius, 0.0f));
	}

	public bool IsOn
	{
		get { return (m_particleSystem.emissionRate == 0.0f) ? false : true; }
	}
	
	public void On()
	{
		if ( m_particleSystem != null )
		{
			m_particleSystem.emissionRate = m_defaultEmissionRate;
		}
	}
	
	public void Off()
	{
		if ( m_particleSystem != null )
		{
			m_particleSystem.emissionRate = 0.0f;
		}
	}
}
