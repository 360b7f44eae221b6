/*
 * The drone constructor fills only the update time, drift velocity, landing flag and landing
 * position. The child position, rotation, local position and renderer flag are not set there. IO
 * still streams all eight fields after the version, in declaration order.
 */
using UnityEngine;
public class SwarmDroneState
{
	public int nVersion;
	public Vector3 m_savedChildPosition;
	public Quaternion m_savedChildRotation;
	public Vector3 m_savedChildLocalPosition;
	public bool m_savedChildRendererEnabled;
	public float m_savedUpdateTime;
	public Vector3 m_savedDriftVelocity;
	public bool m_savedLand;
	public Vector3 m_savedLandPosition;
	public SwarmDroneState()
	{
	}
	public SwarmDroneState(Swarm.Drone drone)
	{
		m_savedUpdateTime = drone.m_updateTime;
		m_savedDriftVelocity = drone.m_driftVelocity;
		m_savedLand = drone.m_land;
		m_savedLandPosition = drone.m_landPosition;
	}
	public void IO()
	{
		int x = nVersion;
		IOStream.IO(ref x);
		IOStream.IO(ref m_savedChildPosition);
		IOStream.IO(ref m_savedChildRotation);
		IOStream.IO(ref m_savedChildLocalPosition);
		IOStream.IO(ref m_savedChildRendererEnabled);
		IOStream.IO(ref m_savedUpdateTime);
		IOStream.IO(ref m_savedDriftVelocity);
		IOStream.IO(ref m_savedLand);
		IOStream.IO(ref m_savedLandPosition);
	}
}
