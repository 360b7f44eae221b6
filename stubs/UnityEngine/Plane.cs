// Stand-in for UnityEngine.Plane (Unity 4): points p with Dot(normal, p) + distance == 0.
namespace UnityEngine
{
	public struct Plane
	{
		private Vector3 m_vNormal;
		private float m_fDistance;

		public Plane(Vector3 inNormal, float d)
		{
			m_vNormal = inNormal.normalized;
			m_fDistance = d;
		}

		public Vector3 normal { get { return m_vNormal; } set { m_vNormal = value; } }

		public float GetDistanceToPoint(Vector3 inPt)
		{
			return Vector3.Dot(m_vNormal, inPt) + m_fDistance;
		}
	}
}
