/*
 * Animates sleeping Z particles that drift toward Abe. Each frame the particle lifetime follows
 * the distance to Abe, clamped to the min and max, and every live particle's velocity is rebuilt:
 * horizontal toward Abe, vertical start speed scaled down as it ages. A pop sound plays when the
 * shortest remaining particle lifetime runs out. Play, Stop and Pop drive the system and set the
 * stopping flag.
 */
using UnityEngine;

public class SleepController : MonoBehaviour
{
	public ParticleSystem m_Zs;
    ParticleSystem.Particle[] m_particles;

	public float	m_minLifetime;
	public float	m_maxLifetime;
	float			m_startSpeed;

    private float nextPop;

    public bool m_bIsStopping = false;

    private float m_lastStartLiftime;

	void Start()
	{
		Vector3 distanceToAbe = (App.abe.CentrePoint - this.transform.position);

		this.transform.rotation = Quaternion.LookRotation( Vector3.up, Vector3.up);
		
		m_startSpeed = m_Zs.startSpeed;
	}
	
	void Update()
	{
        Vector3 distanceToAbe = (App.abe.CentrePoint - this.transform.position);

		// With min 1, max 3 and Abe 5 units away, lifetime is 3; at 0.5 units it is 1.
		float lifetime = Mathf.Clamp(distanceToAbe.magnitude, m_minLifetime, m_maxLifetime);

        // startLifetime is only written when the clamped value changes.
        if (lifetime != m_lastStartLiftime)
        {
            m_Zs.startLifetime = lifetime;
            m_lastStartLiftime = lifetime;
        }
		
		// The buffer grows when more particles are alive than it holds and never shrinks.
		if ( m_particles == null || m_Zs.particleCount > m_particles.Length )
		{
			m_particles = new ParticleSystem.Particle[ m_Zs.particleCount ];
		}
		
		int count = m_Zs.GetParticles(m_particles);

        Vector3 abe = distanceToAbe.normalized;
        for (int i = 0; i < count; i++)
        {
            // Start speed 2 and a particle with 1 of 4 seconds left gives an upward speed of 0.5.
            m_particles[i].velocity = new Vector3(abe.x, m_startSpeed * (m_particles[i].lifetime / m_particles[i].startLifetime), abe.z);
        }
		
		m_Zs.SetParticles(m_particles, count);

        TriggerSoundPops();
	}

    private void TriggerSoundPops()
    {
        if (m_particles == null || m_Zs.particleCount > m_particles.Length)
        {
            m_particles = new ParticleSystem.Particle[m_Zs.particleCount];
        }

        int count = m_Zs.GetParticles(m_particles);

        for (int i = 0; i < count; i++)
        {
            // nextPop keeps the smallest remaining lifetime seen and counts down by frame time.
            if (m_particles[i].lifetime < nextPop)
            {
                nextPop = m_particles[i].lifetime;
            }
        }
        
        nextPop -= Time.deltaTime;

        if (nextPop < 0)
        {
            AkSoundEngine.PostEvent("Play_snore_pop", this.gameObject);
            // Resetting to 99 lets the next frame's minimum lifetime take over.
            nextPop = 99;
        }
    }

    public void Play()
    {
        m_bIsStopping = false;
        m_Zs.Play();
    }

    public void Stop()
    {
        m_bIsStopping = true;
        m_Zs.Stop();
    }

    public void Pop()
    {
        m_bIsStopping = true;
        int count = m_Zs.GetParticles(m_particles);

        for (int i = 0; i < count; i++)
        {
                    // Every live particle gets under half a second left, so the Zs vanish quickly
                    // before the system stops.
                    m_particles[i].lifetime = Random.Range(0, 0.5f);
        }

        m_Zs.SetParticles(m_particles, count);

        m_Zs.Stop();
    }

    public void RestoreSleepyZs(bool bIsStopped)
    {
        // Re-centres the Zs on their parent before the stopped state is applied.
        this.transform.localPosition = Vector3.zero;

        if (bIsStopped)
            Stop();

    }
}
