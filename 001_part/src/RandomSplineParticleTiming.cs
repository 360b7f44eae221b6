/*
 * Plays a particle system at random intervals between m_minTime and m_maxTime, flagging the
 * RepeatController's loop trigger each time. A single timer is re-armed as soon as each play
 * starts.
 */
using UnityEngine;

/// <summary>
/// Randomly triggers particle effects on splines.
/// </summary>
[RequireComponent(typeof(ParticleSystem))]
[RequireComponent(typeof(RepeatController))]
public class RandomSplineParticleTiming : MonoBehaviour
{

    private ParticleSystem m_particleSystem;
    private RepeatController m_repeatControl;

    private Timer m_timer;

    public float m_minTime = 0.0f;
    public float m_maxTime;

	// Use this for initialization
	void Start ()
    {
        m_particleSystem = GetComponent<ParticleSystem>();
        m_repeatControl = GetComponent<RepeatController>();
        m_timer = TimerManager.GetTimer(false);
        m_timer.Start(Random.Range(m_minTime, m_maxTime));
	}

	// Update is called once per frame
	void Update ()
    {
        if (m_timer != null && m_timer.State == Timer.TimerState.Expired)
        {
            // The reset comes before the handler, so one expiry triggers one play.
            m_timer.Reset();
            playParticle();
        }
    }

    private void playParticle()
    {
        // The loop trigger is set before Play on each firing.
        m_repeatControl.LoopTriggered = true;
        m_particleSystem.Play();
        // The timer restarts at once, so the interval runs from the start of one play to the start
        // of the next, whatever the effect's length.
        m_timer.Start(Random.Range(m_minTime, m_maxTime));
    }
}
