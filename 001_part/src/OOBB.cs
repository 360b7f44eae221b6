using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An object oriented bounding box: the unit cube of this object's transform, so its position,
/// rotation and scale place, turn and size the box.
/// </summary>
public class OOBB : MonoBehaviour
{
	public bool Contains(Vector3 vecPoint)
	{
		Vector3 vecLocal = transform.InverseTransformPoint(vecPoint);
		return Mathf.Abs(vecLocal.x) <= 0.5f && Mathf.Abs(vecLocal.y) <= 0.5f && Mathf.Abs(vecLocal.z) <= 0.5f;
	}

	/// <summary>
	/// The world axis aligned box around the turned box.
	/// </summary>
	public Bounds GetBounds()
	{
		Vector3[] avecCorners = Box.CalculatePoints(Vector3.zero, new Vector3(0.5f, 0.5f, 0.5f));
		for (int i = 0; i < avecCorners.Length; i++)
		{
			avecCorners[i] = transform.TransformPoint(avecCorners[i]);
		}
		return Box.CalculateBounds(new List<Vector3>(avecCorners));
	}
}
