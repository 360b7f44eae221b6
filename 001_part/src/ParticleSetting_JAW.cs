using UnityEngine;

/// <summary>
/// Lifetime of a chime bell spirit: after lifeTime seconds it leaves its bell's spirit lists and is
/// destroyed. With fade set, its particles fade out over that time.
/// </summary>
public class ParticleSetting_JAW : MonoBehaviour
{
	public float lifeTime = 1f;
	public bool fade = true;
	public float m_fCurrentLifeTime = 0f;
	public ChimeBells m_cChimeBellReference;

	void Update()
	{
		m_fCurrentLifeTime += Time.deltaTime;

		if (fade && particleSystem != null)
		{
			Color cColor = particleSystem.startColor;
			cColor.a = 1f - Mathf.Clamp01(m_fCurrentLifeTime / Mathf.Max(lifeTime, float.Epsilon));
			particleSystem.startColor = cColor;
		}

		if (m_fCurrentLifeTime >= lifeTime)
		{
			ChimeBellsSpirit cSpirit = GetComponent<ChimeBellsSpirit>();
			if (m_cChimeBellReference != null && cSpirit != null)
			{
				m_cChimeBellReference.m_lstChimeBellSpiritBell.Remove(cSpirit);
				m_cChimeBellReference.m_lstChimeBellSpiritTunePlayed.Remove(cSpirit);
			}
			Destroy(gameObject);
		}
	}
}
