using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// On the camera: keeps the ripples that are running, each for its duration. Reset drops them all.
/// </summary>
public class ShockwaveRenderer : MonoBehaviour
{
	private class Wave
	{
		public Vector3 m_vPosition;
		public float m_fAge;
		public float m_fDuration;
	}

	private List<Wave> m_lstWaves = new List<Wave>();

	public void AddShockwave(Vector3 vPosition, float fDuration)
	{
		Wave cWave = new Wave();
		cWave.m_vPosition = vPosition;
		cWave.m_fDuration = fDuration;
		m_lstWaves.Add(cWave);
	}

	public void Reset()
	{
		m_lstWaves.Clear();
	}

	void Update()
	{
		for (int i = m_lstWaves.Count - 1; i >= 0; i--)
		{
			m_lstWaves[i].m_fAge += Time.deltaTime;
			if (m_lstWaves[i].m_fAge >= m_lstWaves[i].m_fDuration)
			{
				m_lstWaves.RemoveAt(i);
			}
		}
	}
}
