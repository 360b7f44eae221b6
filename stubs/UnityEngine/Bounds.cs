// Stand-in for UnityEngine.Bounds (Unity 4): an axis-aligned box.
namespace UnityEngine
{
	public struct Bounds
	{
		private Vector3 m_vCenter;
		private Vector3 m_vExtents;

		public Bounds(Vector3 center, Vector3 size)
		{
			m_vCenter = center;
			m_vExtents = size * 0.5f;
		}

		public Vector3 center { get { return m_vCenter; } set { m_vCenter = value; } }
		public Vector3 extents { get { return m_vExtents; } set { m_vExtents = value; } }
		public Vector3 size { get { return m_vExtents * 2f; } set { m_vExtents = value * 0.5f; } }
		public Vector3 min { get { return m_vCenter - m_vExtents; } set { SetMinMax(value, max); } }
		public Vector3 max { get { return m_vCenter + m_vExtents; } set { SetMinMax(min, value); } }

		public void SetMinMax(Vector3 min, Vector3 max)
		{
			m_vExtents = (max - min) * 0.5f;
			m_vCenter = min + m_vExtents;
		}

		public void Encapsulate(Vector3 point)
		{
			SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point));
		}

		public void Encapsulate(Bounds bounds)
		{
			Encapsulate(bounds.min);
			Encapsulate(bounds.max);
		}

		public bool Contains(Vector3 point)
		{
			Vector3 lo = min;
			Vector3 hi = max;
			return point.x >= lo.x && point.x <= hi.x && point.y >= lo.y && point.y <= hi.y && point.z >= lo.z && point.z <= hi.z;
		}

		public bool Intersects(Bounds bounds)
		{
			Vector3 lo = min;
			Vector3 hi = max;
			Vector3 otherLo = bounds.min;
			Vector3 otherHi = bounds.max;
			return lo.x <= otherHi.x && hi.x >= otherLo.x && lo.y <= otherHi.y && hi.y >= otherLo.y && lo.z <= otherHi.z && hi.z >= otherLo.z;
		}

		public override string ToString()
		{
			return "Center: " + m_vCenter + ", Extents: " + m_vExtents;
		}
	}
}
