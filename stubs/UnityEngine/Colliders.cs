// Stand-in for UnityEngine.Collider, BoxCollider, SphereCollider, Collision and ContactPoint (Unity 4): colliders as world-space boxes; Collision and ContactPoint as Physics.StepBodies reports a body's contact.
namespace UnityEngine
{
	public class Collider : Component
	{
		bool m_bEnabled = true;
		bool m_bIsTrigger;

		public bool enabled
		{
			get { return m_bEnabled; }
			set { m_bEnabled = value; }
		}

		public bool isTrigger
		{
			get { return m_bIsTrigger; }
			set { m_bIsTrigger = value; }
		}

		/// <summary>
		/// The world-space axis-aligned box around the collider's shape.
		/// </summary>
		public Bounds bounds
		{
			get { return WorldBounds(); }
		}

		/// <summary>
		/// The box around the eight corners of a local box, each through the transform.
		/// </summary>
		internal Bounds CornerBounds(Vector3 vecCenter, Vector3 vecSize)
		{
			Vector3 vecMin = vecCenter - vecSize * 0.5f;
			Vector3 vecMax = vecCenter + vecSize * 0.5f;
			Bounds cBounds = new Bounds(transform.TransformPoint(vecMin), Vector3.zero);
			for (int i = 1; i < 8; i++)
			{
				Vector3 vecCorner = new Vector3((i & 1) != 0 ? vecMax.x : vecMin.x, (i & 2) != 0 ? vecMax.y : vecMin.y, (i & 4) != 0 ? vecMax.z : vecMin.z);
				cBounds.Encapsulate(new Bounds(transform.TransformPoint(vecCorner), Vector3.zero));
			}
			return cBounds;
		}

		/// <summary>
		/// How much the transform stretches each local axis.
		/// </summary>
		internal Vector3 WorldScale()
		{
			Vector3 vecOrigin = transform.TransformPoint(Vector3.zero);
			return new Vector3((transform.TransformPoint(Vector3.right) - vecOrigin).magnitude,
				(transform.TransformPoint(Vector3.up) - vecOrigin).magnitude,
				(transform.TransformPoint(Vector3.forward) - vecOrigin).magnitude);
		}

		internal virtual Bounds WorldBounds()
		{
			return new Bounds(transform.position, Vector3.zero);
		}
	}

	public class BoxCollider : Collider
	{
		Vector3 m_vecCenter = Vector3.zero;
		Vector3 m_vecSize = Vector3.one;

		public Vector3 center
		{
			get { return m_vecCenter; }
			set { m_vecCenter = value; }
		}

		public Vector3 size
		{
			get { return m_vecSize; }
			set { m_vecSize = value; }
		}

		internal override Bounds WorldBounds()
		{
			return CornerBounds(m_vecCenter, m_vecSize);
		}
	}

	public class SphereCollider : Collider
	{
		float m_fRadius = 0.5f;

		public float radius
		{
			get { return m_fRadius; }
			set { m_fRadius = value; }
		}

		/// <summary>
		/// The box is centred on the transform's position, since this stub's SphereCollider has no
		/// center offset, unlike Unity's.
		/// </summary>
		internal override Bounds WorldBounds()
		{
			Vector3 vecScale = WorldScale();
			float fRadius = m_fRadius * Mathf.Max(vecScale.x, Mathf.Max(vecScale.y, vecScale.z));
			return new Bounds(transform.position, Vector3.one * (fRadius * 2f));
		}
	}

	public class Collision
	{
		Collider m_cCollider;
		ContactPoint[] m_acContacts;
		Vector3 m_vecRelativeVelocity;

		internal Collision(Collider cCollider, Vector3 vecPoint, Vector3 vecRelativeVelocity)
		{
			m_cCollider = cCollider;
			// There is always exactly one contact point here, whereas Unity's Collision can report
			// several.
			m_acContacts = new ContactPoint[] { new ContactPoint(vecPoint, cCollider) };
			m_vecRelativeVelocity = vecRelativeVelocity;
		}

		public Collider collider { get { return m_cCollider; } }
		public GameObject gameObject { get { return m_cCollider != null ? m_cCollider.gameObject : null; } }
		public ContactPoint[] contacts { get { return m_acContacts; } }
		public Vector3 relativeVelocity { get { return m_vecRelativeVelocity; } }
	}

	public struct ContactPoint
	{
		Vector3 m_vecPoint;
		Collider m_cOtherCollider;

		internal ContactPoint(Vector3 vecPoint, Collider cOtherCollider)
		{
			m_vecPoint = vecPoint;
			m_cOtherCollider = cOtherCollider;
		}

		public Vector3 point { get { return m_vecPoint; } }
		public Collider otherCollider { get { return m_cOtherCollider; } }
	}
}
