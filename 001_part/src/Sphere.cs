using UnityEngine;

/// <summary>
/// A sphere around this object's position: the unit-diameter sphere of its transform, its radius
/// the largest of the transform's three half axes in the world.
/// </summary>
public class Sphere : MonoBehaviour
{
	private float GetRadius()
	{
		Vector3 vecCentre = transform.position;
		float fX = Vector3.Distance(transform.TransformPoint(new Vector3(0.5f, 0.0f, 0.0f)), vecCentre);
		float fY = Vector3.Distance(transform.TransformPoint(new Vector3(0.0f, 0.5f, 0.0f)), vecCentre);
		float fZ = Vector3.Distance(transform.TransformPoint(new Vector3(0.0f, 0.0f, 0.5f)), vecCentre);
		return Mathf.Max(fX, Mathf.Max(fY, fZ));
	}

	public bool Contains(Vector3 vecPoint)
	{
		float fRadius = GetRadius();
		return (vecPoint - transform.position).sqrMagnitude <= fRadius * fRadius;
	}

	public Bounds GetBounds()
	{
		float fDiameter = GetRadius() * 2.0f;
		return new Bounds(transform.position, new Vector3(fDiameter, fDiameter, fDiameter));
	}
}
