using UnityEngine;

/// <summary>
/// Spins m_acObjectsToRotate about their local axes at m_vecDegreesPerSecond, scaled by
/// m_fRotationMultiplier (a negative multiplier spins them the other way, 0 holds them).
/// </summary>
public class Rotator : MonoBehaviour
{
	public Transform[] m_acObjectsToRotate = new Transform[0];
	public Vector3 m_vecDegreesPerSecond = new Vector3(0.0f, 0.0f, 90.0f);
	public float m_fRotationMultiplier = 1.0f;

	public virtual void Update()
	{
		DoRotation(m_fRotationMultiplier);
	}

	protected void DoRotation(float fRotationMultiplier)
	{
		Quaternion qStep = Quaternion.Euler(m_vecDegreesPerSecond * (fRotationMultiplier * Time.deltaTime));
		for (int i = 0; i < m_acObjectsToRotate.Length; i++)
		{
			m_acObjectsToRotate[i].localRotation = m_acObjectsToRotate[i].localRotation * qStep;
		}
	}
}
