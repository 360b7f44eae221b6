using UnityEngine;

/// <summary>
/// The line through two points.
/// </summary>
public class Line
{
	private Vector3 m_vecStart;
	private Vector3 m_vecEnd;

	public Line(Vector3 vecStart, Vector3 vecEnd)
	{
		m_vecStart = vecStart;
		m_vecEnd = vecEnd;
	}

	/// <summary>
	/// Where the point projects onto the line: 0 at the start, 1 at the end, beyond them off the
	/// ends.
	/// </summary>
	public float ProjectT(Vector3 vecPoint)
	{
		Vector3 vecDirection = m_vecEnd - m_vecStart;
		return Vector3.Dot(vecPoint - m_vecStart, vecDirection) / vecDirection.sqrMagnitude;
	}
}
