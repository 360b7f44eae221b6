/*
 * Replays a particle system on a random schedule. It waits between m_minTime and m_maxTime, plays
 * for m_timeOfPlay, stops and waits again. Two timers alternate: the play timer's expiry starts
 * the stop timer, and the stop timer's expiry re-arms the play timer.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class RandomParticleTiming : MonoBehaviour
{

    private ParticleSystem m_particleSystem;

    private Timer m_StopTimer;
    private Timer m_PlayTimer;

    public float m_minTime = 0.0f;
    public float m_maxTime;
    public float m_timeOfPlay = 0.0f;
    

	void Start ()
    {
        m_particleSystem = GetComponent<ParticleSystem>();
        m_StopTimer = TimerManager.GetTimer(false);
        m_PlayTimer = TimerManager.GetTimer(false);
        m_PlayTimer.Start(Random.Range(m_minTime, m_maxTime));
	}
	
	void Update ()
    {
        if (m_PlayTimer != null && m_PlayTimer.State == Timer.TimerState.Expired)
        {
            // Resetting before the handler means the expired state triggers only one play.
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
        // Without a particle system, neither timer is restarted, so the cycle ends after the first
        // expiry.
        if (m_particleSystem != null)
        {
            m_particleSystem.Play();
            m_StopTimer.Start(m_timeOfPlay);
        }
    }

    private void stopParticle()
    {
        if (m_particleSystem != null)
        {
            m_particleSystem.Stop();
            // A fresh random delay is chosen each time, so the pauses between plays vary.
            m_PlayTimer.Start(Random.Range(m_minTime, m_maxTime));
        }
    }
}
