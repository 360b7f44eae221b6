/*
 * Supplies a frame delta measured in real time and capped at 0.05 seconds, so a long stall counts
 * as a single 0.05 step; Start seeds the delta at 0.05.
 */
using UnityEngine;

public class JAWTime : MonoBehaviour
{
	static float m_currentTime;
	static float m_maxTimeStep = 0.05f;
	static float m_deltaTime;
	public static float deltaTime
	{
		get
		{
			return m_deltaTime;
		}
	}
	
	// Use this for initialization
	void Start()
	{
		m_currentTime = Time.realtimeSinceStartup;
		m_deltaTime = m_maxTimeStep;
	}
	
	// Update is called once per frame
	void Update()
	{
		m_deltaTime = Time.realtimeSinceStartup - m_currentTime;
		if (m_deltaTime > m_maxTimeStep)
		{
			m_deltaTime = m_maxTimeStep;
		}
		m_currentTime = Time.realtimeSinceStartup;
	}
}
