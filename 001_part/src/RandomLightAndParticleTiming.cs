/*
 * Repeatedly plays a particle effect with its light after a random delay. Start turns the light
 * off and starts the play timer with a delay between m_minTime and m_maxTime. When it expires,
 * both the particles and the light start and the stop timer runs for m_timeOfPlay. When that
 * expires, both stop and the play timer is armed again. The two timers alternate.
 */
using UnityEngine;

[RequireComponent(typeof(Light))]
[RequireComponent(typeof(ParticleSystem))]
public class RandomLightAndParticleTiming : MonoBehaviour
{

    private ParticleSystem m_particleSystem;
    private Light m_light;

    private Timer m_StopTimer;
    private Timer m_PlayTimer;

    public float m_minTime = 0.0f;
    public float m_maxTime;
    public float m_timeOfPlay = 0.0f;
    

	void Start ()
    {
        m_particleSystem = GetComponent<ParticleSystem>();
        m_light = GetComponent<Light>();
        // The light stays off until the first play.
        m_light.enabled = false;
        m_StopTimer = TimerManager.GetTimer(false);
        m_PlayTimer = TimerManager.GetTimer(false);
        m_PlayTimer.Start(Random.Range(m_minTime, m_maxTime));
	}
	
	void Update ()
    {
        if (m_PlayTimer != null && m_PlayTimer.State == Timer.TimerState.Expired)
        {
            // Each timer is reset before its handler runs, so the expired state is seen only once.
            m_PlayTimer.Reset();
            playParticle();
        }
        if (m_StopTimer != null && m_StopTimer.State == Timer.TimerState.Expired)
        {
            m_StopTimer.Reset();
            stopParticle();
        }
    }

    private void playParticle()
    {
        m_particleSystem.Play();
        m_light.enabled = true;
        // The effect stays on for m_timeOfPlay seconds; a value of 0 stops it on the next expiry
        // check.
        m_StopTimer.Start(m_timeOfPlay);
    }

    private void stopParticle()
    {
        m_particleSystem.Stop();
        m_light.enabled = false;
        // A new random delay is picked each cycle, so the gaps between plays vary.
        m_PlayTimer.Start(Random.Range(m_minTime, m_maxTime));
    }
}
