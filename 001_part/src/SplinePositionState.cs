/*
 * Saves a position along a whole Bezier spline: its T and its distance from the start, plus the
 * position on the underlying curve as a nested SplineCurvePositionState. IO streams the nested
 * record through App.SaveLoadSystem, between T and the distance.
 */
using UnityEngine;
public class SplinePositionState
{
	public int nVersion;
	public float m_savedT;
	public SplineCurvePositionState m_savedCurvePosition;
	public float m_savedDistanceFromStart;
	public SplinePositionState()
	{
	}
	public SplinePositionState(BezierSplineGO.Position position)
	{
		m_savedT = position.T;
		m_savedCurvePosition = Savable.SaveSplineCurvePositionState(position.CurvePosition);
		m_savedDistanceFromStart = position.DistanceFromStart;
	}
	public void IO()
	{
		int x = nVersion;
		IOStream.IO(ref x);
		IOStream.IO(ref m_savedT);
		App.SaveLoadSystem.IOSplineCurvePositionState(ref m_savedCurvePosition);
		IOStream.IO(ref m_savedDistanceFromStart);
	}
}
