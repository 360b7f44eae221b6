/*
 * Snapshots a swarm: its enabled flag, its renderer flag, one SwarmDroneState per drone in array
 * order, the drone angular speed, and its current and previous positions. The drone list is
 * streamed as a whole through App.SaveLoadSystem, between the renderer flag and the angular speed.
 */
using System.Collections.Generic;
using UnityEngine;
public class SwarmState
{
	public int nVersion;
	public List<SwarmDroneState> m_savedDroneStates = new List<SwarmDroneState>();
	public bool m_savedEnabled;
	public bool m_bSavedRendererEnabled;
	public float m_savedDroneAngularSpeed;
	public Vector3 m_savedPosition;
	public Vector3 m_savedOldPosition;
	public SwarmState()
	{
	}
	public SwarmState(Swarm swarm)
	{
		m_savedEnabled = swarm.enabled;
		// A swarm without a renderer saves false for the renderer flag instead of failing.
		if (swarm.m_cRenderer != null)
		{
			m_bSavedRendererEnabled = swarm.m_cRenderer.enabled;
		}
		else
		{
			m_bSavedRendererEnabled = false;
		}
		for (int i = 0; i < swarm.m_drones.Length; i++)
		{
			m_savedDroneStates.Add(Savable.SaveSwarmDroneState(swarm.m_drones[i]));
		}
		m_savedDroneAngularSpeed = swarm.m_droneAngularSpeed;
		m_savedPosition = swarm.transform.position;
		m_savedOldPosition = swarm.m_oldPosition;
	}
	public void IO()
	{
		int x = nVersion;
		IOStream.IO(ref x);
		IOStream.IO(ref m_savedEnabled);
		IOStream.IO(ref m_bSavedRendererEnabled);
		App.SaveLoadSystem.IOSwarmDroneStateList(ref m_savedDroneStates);
		IOStream.IO(ref m_savedDroneAngularSpeed);
		IOStream.IO(ref m_savedPosition);
		IOStream.IO(ref m_savedOldPosition);
	}
}
