/*
 * Turns a particle effect into birds after a delay: Start runs a timer of m_fDuration seconds, and
 * once it has expired Update spawns a chant bird at each live particle, sets it to fly away
 * without returning, removes the particles and records the birds so DestroyBirds can remove them
 * later.
 */
using UnityEngine;
using System.Collections.Generic;

public class DeathOrbsToBirds : MonoBehaviour
{
	public bool m_bHasChangedToBirds;

	public float m_fDuration = 2.0f;
	
	private Timer m_cToBirdTimer = TimerManager.GetTimer();

	private List<ChantBird> m_lstBirds = new List<ChantBird>();

	void Start()
	{
		m_cToBirdTimer.Start(m_fDuration);
	}
    // Update is called once per frame
    void Update()
    {

        if (m_cToBirdTimer.State == Timer.TimerState.Expired)
        {
			ParticleSystem.Particle[] particles = new ParticleSystem.Particle[particleSystem.maxParticles];
	        int numParticlesAlive = particleSystem.GetParticles(particles);

			for (int i = 0; i < numParticlesAlive; i++)
			{
				GameObject o = (GameObject)Object.Instantiate(GameSettings.chantBirdPrefab, particles[i].position, Quaternion.identity);

                ChantBird bird = o.GetComponentInChildren<ChantBird>();

                bird.ReInitStateMachine(JAWStateMachine.SMStates.ChantBirdFlyAwayNoReturn);

				// A lifetime of 0 kills the particle when the array is written back by
				// SetParticles, so each particle is replaced by its bird.
				particles[i].lifetime = 0;
				
				m_lstBirds.Add(bird);
			}

			particleSystem.SetParticles(particles, numParticlesAlive);

			m_cToBirdTimer.Stop(true);

			m_bHasChangedToBirds = true;
        }
    }

    public void DestroyBirds()
    {
		for (int i = 0; i < m_lstBirds.Count; ++i)
		{
			// Birds already destroyed elsewhere compare equal to null and are skipped; the list
			// itself is not cleared.
			if (m_lstBirds[i] != null)
			{
				Destroy(m_lstBirds[i].gameObject);
			}
		}
    }
}
