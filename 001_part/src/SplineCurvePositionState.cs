/*
 * Saves a position on one curve of a Bezier spline as the curve parameter T, the curve index and
 * the distance from the start, and streams them after the version in that order.
 */
using UnityEngine;
public class SplineCurvePositionState
{
	public int nVersion;
	public float m_savedT;
	public int m_savedIndex;
	public float m_savedDistanceFromStart;
	public SplineCurvePositionState()
	{
	}
	public SplineCurvePositionState(BezierSplineGO.BezierCurveGO.Position position)
	{
		m_savedT = position.T;
		m_savedIndex = position.Index;
		m_savedDistanceFromStart = position.DistanceFromStart;
	}
	public void IO()
	{
		int x = nVersion;
		IOStream.IO(ref x);
		IOStream.IO(ref m_savedT);
		IOStream.IO(ref m_savedIndex);
		IOStream.IO(ref m_savedDistanceFromStart);
	}
}
