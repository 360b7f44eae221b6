/// <summary>
/// Snapshots a portal orb's time and radius, plus a particle system state taken through Savable. IO
/// streams the version, the time and the radius.
/// </summary>
public class PortalOrbState
{
	public int nVersion;
	public float m_savedTime;
	public float m_savedRadius;
	public ParticleSystemState m_savedParticleSystemState;
	public PortalOrbState()
	{
	}
	public PortalOrbState(PortalOrb portalOrb)
	{
		m_savedTime = portalOrb.m_time;
		m_savedRadius = portalOrb.m_radius;
		m_savedParticleSystemState = Savable.SaveParticleSystemState(portalOrb.m_particleSystem);
	}
	public void IO()
	{
		int x = nVersion;
		IOStream.IO(ref x);
		IOStream.IO(ref m_savedTime);
		IOStream.IO(ref m_savedRadius);
	}
}
