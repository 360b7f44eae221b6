using UnityEngine;

/// <summary>
/// Debug builds: the frame rate over the last half second, shown in the screen's corner.
/// </summary>
public class FPSCounter : MonoBehaviour
{
	private const float m_fInterval = 0.5f;

	private float m_fTime;
	private int m_nFrames;
	private float m_fFPS;

	void Update()
	{
		m_fTime += Time.deltaTime;
		m_nFrames++;
		if (m_fTime >= m_fInterval)
		{
			m_fFPS = m_nFrames / m_fTime;
			m_fTime = 0f;
			m_nFrames = 0;
		}
	}

	void OnGUI()
	{
		GUI.Label(new Rect(10, 10, 100, 20), m_fFPS.ToString("0.0"));
	}
}
