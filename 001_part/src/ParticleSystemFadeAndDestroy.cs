/*
 * Fades the listed particle systems and lights out over m_fFadeOutDuration seconds and then
 * destroys the game object. FadeOut only sets a flag and starts a timer. The next Update takes a
 * one-time snapshot: it copies each system's particles, pauses the system and records each light's
 * intensity. Every later frame scales the snapshot alphas and intensities by the fraction of time
 * left, until the timer expires and the object is destroyed.
 */
using UnityEngine;
using System.Collections.Generic;

public class ParticleSystemFadeAndDestroy : MonoBehaviour
{
	/// <summary>
	/// Keeps a light's intensity from the moment the fade began, so each frame scales from that
	/// fixed starting value.
	/// </summary>
	private class LightData
	{
        public Light m_cLight;
        public float m_fIntensity;

        public LightData(Light cLight)
	    {
            m_cLight = cLight;
            m_fIntensity = m_cLight.intensity;
	    }
	}

    private bool m_bFadingOut = false;
    private List<ParticleSystem.Particle[]> m_lstParticlesOnFadeOut = new List<ParticleSystem.Particle[]>();
    private List<LightData> m_lstLightDataOnFadeOut = new List<LightData>();
    private float m_fFadeOutPercentage = 1.0f;
    /// <summary>
    /// The timer is fetched when the component is created, so FadeOut can start it at any time
    /// without setup.
    /// </summary>
    private Timer m_cFadeOutTimer  = TimerManager.GetTimer(false);

    public float m_fFadeOutDuration = 2.0f;
    public List<ParticleSystem> m_lstParticleSystems = null;
    public List<Light> m_lstLights = null;
    
    private bool m_bFadeOutStartVariablesSet = false;

	public void FadeOut()
	{
        // Repeated FadeOut calls are ignored, so the timer is not restarted and the fade is not
        // extended.
        if (!m_bFadingOut)
        {
            m_bFadingOut = true;
            m_cFadeOutTimer.Start(m_fFadeOutDuration);
        }
	}

    void Update()
    {
        if (m_bFadingOut)
        {
            // The snapshot is taken once, on the first Update after FadeOut. The list index i must
            // match m_lstParticleSystems for the alpha lookup below.
            if (!m_bFadeOutStartVariablesSet)
            {
                for (int i = 0; i < m_lstParticleSystems.Count; i++)
                {
                    ParticleSystem.Particle[] arrParticles = new ParticleSystem.Particle[m_lstParticleSystems[i].particleCount];
                    m_lstParticleSystems[i].GetParticles(arrParticles);
                    m_lstParticlesOnFadeOut.Add(arrParticles);
                    m_lstParticleSystems[i].Pause();
                }

                for (int i = 0; i < m_lstLights.Count; i++)
                {
                    m_lstLightDataOnFadeOut.Add(new LightData(m_lstLights[i]));
                }

                m_bFadeOutStartVariablesSet = true;
            }

            // Expiry is checked before any scaling, and the return stops the frame from touching
            // components that are being destroyed.
            if (m_cFadeOutTimer.State == Timer.TimerState.Expired)
            {
                Destroy(gameObject);
                return;
            }

            // This simplifies to m_fCountdownDuration / m_fFadeOutDuration. For example, with a
            // duration of 2 and a countdown value of 0.5: 1 - (1.5 / 2) = 0.25.
            m_fFadeOutPercentage = 1.0f - ((m_fFadeOutDuration - m_cFadeOutTimer.m_fCountdownDuration) / m_fFadeOutDuration);

            for (int i = 0; i < m_lstParticleSystems.Count; i++)
            {
                if (m_lstParticleSystems[i].IsAlive())
                {
                    ParticleSystem.Particle[] arrParticles = new ParticleSystem.Particle[m_lstParticleSystems[i].particleCount];
                    m_lstParticleSystems[i].GetParticles(arrParticles);

                    for (int j = 0; j < arrParticles.Length; j++)
                    {
                        // Alpha is taken from the snapshot, not from the current particle, so the
                        // scaling does not compound from frame to frame. The byte cast truncates:
                        // a snapshot alpha of 200 at 0.25 gives 50.
                        arrParticles[j].color = new Color32(arrParticles[j].color.r, arrParticles[j].color.g, arrParticles[j].color.b, (System.Byte)(m_lstParticlesOnFadeOut[i][j].color.a * m_fFadeOutPercentage));
                    }
                    
                    m_lstParticleSystems[i].SetParticles(arrParticles, arrParticles.Length);
                }
            }
            // Lights use the same fraction, so at 0.25 an intensity of 8 becomes 2.
            for (int i = 0; i < m_lstLightDataOnFadeOut.Count; i++)
            {
                m_lstLightDataOnFadeOut[i].m_cLight.intensity = m_lstLightDataOnFadeOut[i].m_fIntensity * m_fFadeOutPercentage;
            }
        }
    }
}
