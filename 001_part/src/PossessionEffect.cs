/*
 * Each frame drives every live particle toward m_cTargetTransform with a sideways wobble and
 * removes particles older than m_fDuration; IsFinished reports true once particles have appeared
 * and then all gone.
 */
using UnityEngine;

public class PossessionEffect : MonoBehaviour 
{
	public Transform m_cTargetTransform;
	public Transform m_cPossessionTargetTransform;

	public ParticleSystem m_cParticleSystem;

	public bool m_bEffectSpawnedParticles = false;

	public float m_fFrequency = 10f;
	public float m_fAmplitude = 10f;

	public float m_fDuration = 1f;

	void Awake()
	{
		m_cParticleSystem = GetComponent<ParticleSystem>();
	}

	void Update() 
	{	
		float fAbeDist = Vector3.Distance( transform.position, m_cTargetTransform.position );

		ParticleSystem.Particle[] particles = new ParticleSystem.Particle[m_cParticleSystem.particleCount];
		m_cParticleSystem.GetParticles(particles);

		if( !m_bEffectSpawnedParticles && particles.Length > 0 )
		{
			m_bEffectSpawnedParticles = true;
		}

		for ( int i = 0; i < particles.Length; ++i )
		{	
			Vector3 vVelocity = m_cTargetTransform.position - particles[i].position;

			Vector3 axis = Vector3.zero; 

			if( App.getInstance() != null && App.camera != null )
			{
				// The wobble axis is perpendicular to the camera's forward and to the line from
				// this object to the target, so the sway lies across the view; Camera.main is the
				// fallback when App or its camera is null.
				axis = Vector3.Cross( App.camera.transform.forward, m_cTargetTransform.position - transform.position );
			}
			else
			{
				axis = Vector3.Cross( Camera.main.transform.forward, m_cTargetTransform.position - transform.position );
			}
			
			// The wobble is m_fAmplitude × cos(fraction × 360° × m_fFrequency) × (1 − fraction²),
			// with fraction = elapsed life / m_fDuration clamped to 0..1. With duration 1,
			// frequency 10, amplitude 10 and 0.5 seconds elapsed, cos(1800°) is 1 and the offset
			// is 10 × 0.75 = 7.5.
			float fElapsedTime = particles[i].startLifetime - particles[i].lifetime;
			float fAmplitudeDampened = Mathf.Clamp01( fElapsedTime / m_fDuration );

			float r = Mathf.Cos( fAmplitudeDampened * 360 * Mathf.Deg2Rad * m_fFrequency );

			float amp = 1f - fAmplitudeDampened * fAmplitudeDampened;

			axis = axis.normalized * m_fAmplitude * r * amp;

			if( fElapsedTime >=  m_fDuration )
			{
				particles[i].lifetime = 0f;
			}
			else
			{
				// Base speed is the current distance to the target divided by m_fDuration, aimed
				// straight at the target, with the wobble added on top.
				particles[i].velocity = ( fAbeDist / m_fDuration ) * vVelocity.normalized + axis;
			}

		}

		m_cParticleSystem.SetParticles( particles, particles.Length );
		
	}

	public bool IsFinished()
	{
		return m_bEffectSpawnedParticles && m_cParticleSystem.particleCount == 0;
	}
}
