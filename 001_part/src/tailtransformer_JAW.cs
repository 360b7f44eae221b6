using UnityEngine;

/// <summary>
/// Moves a spirit's tail along its forward direction at speed for the spirit's lifetime, bowed
/// sideways by pathDisplacement and weaving weaveCycles times by weaveDisplacement. Its scale grows
/// from startScale to maxScale at pointOfMaxScale (0..1 of the time) and back.
/// </summary>
public class tailtransformer_JAW : MonoBehaviour
{
	public float speed = 1f;
	public float pathDisplacement = 0f;
	public int weaveCycles = 0;
	public float weaveDisplacement = 0f;
	public float startScale = 1f;
	public float maxScale = 1f;
	public float pointOfMaxScale = 0.5f;

	// Running motion; filled at Start unless a restore has already set it.
	public float m_time;
	public Vector3 m_travel;
	public float m_travelLength;
	public Vector3 m_startPosition;
	public float m_inverseDuration;
	public Vector3 m_displacementNormal;
	public float m_totalTime;
	public float m_timeOfMaxWidth;
	public float m_startLength;
	public float m_startWidth;
	public float m_maxLength;
	public float m_maxWidth;

	void Start()
	{
		if (m_totalTime > 0f)
		{
			return;
		}
		ParticleSetting_JAW cSettings = GetComponent<ParticleSetting_JAW>();
		m_totalTime = Mathf.Max(cSettings != null ? cSettings.lifeTime : 1f, float.Epsilon);
		m_inverseDuration = 1f / m_totalTime;
		m_travelLength = speed * m_totalTime;
		m_travel = transform.forward * m_travelLength;
		m_startPosition = transform.position;
		m_displacementNormal = transform.up;
		m_timeOfMaxWidth = m_totalTime * Mathf.Clamp01(pointOfMaxScale);
		m_startLength = transform.localScale.z * startScale;
		m_startWidth = transform.localScale.x * startScale;
		m_maxLength = transform.localScale.z * maxScale;
		m_maxWidth = transform.localScale.x * maxScale;
	}

	void Update()
	{
		m_time += Time.deltaTime;
		float fT = Mathf.Clamp01(m_time * m_inverseDuration);

		float fSide = Mathf.Sin(fT * Mathf.PI) * pathDisplacement + Mathf.Sin(fT * weaveCycles * 2f * Mathf.PI) * weaveDisplacement;
		transform.position = m_startPosition + m_travel * fT + m_displacementNormal * fSide;

		// 0 at the start and end, 1 at the time of maximum width.
		float fGrow;
		if (m_time < m_timeOfMaxWidth)
		{
			fGrow = m_time / m_timeOfMaxWidth;
		}
		else
		{
			fGrow = 1f - (m_time - m_timeOfMaxWidth) / Mathf.Max(m_totalTime - m_timeOfMaxWidth, float.Epsilon);
		}
		fGrow = Mathf.Clamp01(fGrow);
		float fWidth = Mathf.Lerp(m_startWidth, m_maxWidth, fGrow);
		transform.localScale = new Vector3(fWidth, fWidth, Mathf.Lerp(m_startLength, m_maxLength, fGrow));
	}
}
