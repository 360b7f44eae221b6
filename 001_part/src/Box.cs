using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Axis aligned box helpers for the spline bounds.
/// </summary>
public static class Box
{
	/// <summary>
	/// The eight corners of the box.
	/// </summary>
	public static Vector3[] CalculatePoints(Vector3 vecCentre, Vector3 vecExtents)
	{
		Vector3[] avecPoints = new Vector3[8];
		for (int i = 0; i < 8; i++)
		{
			avecPoints[i] = new Vector3(
				vecCentre.x + ((i & 1) == 0 ? -vecExtents.x : vecExtents.x),
				vecCentre.y + ((i & 2) == 0 ? -vecExtents.y : vecExtents.y),
				vecCentre.z + ((i & 4) == 0 ? -vecExtents.z : vecExtents.z));
		}
		return avecPoints;
	}

	/// <summary>
	/// The smallest box around the points.
	/// </summary>
	public static Bounds CalculateBounds(List<Vector3> lstPoints)
	{
		Bounds cBounds = new Bounds(lstPoints[0], Vector3.zero);
		for (int i = 1; i < lstPoints.Count; i++)
		{
			cBounds.Encapsulate(lstPoints[i]);
		}
		return cBounds;
	}

	/// <summary>
	/// The box around the points, grown on each side by the snap distance of each axis, so a flat
	/// curve still gets a box that things near it fall into.
	/// </summary>
	public static Bounds CalculateBounds(List<Vector3> lstPoints, Vector3 vecSnap)
	{
		Bounds cBounds = CalculateBounds(lstPoints);
		cBounds.extents += vecSnap;
		return cBounds;
	}
}
