// Stand-in for UnityEngine.CharacterController, CollisionFlags and ControllerColliderHit (Unity 4): an upright box that moves and stops at other colliders' world bounds.
using System.Collections.Generic;

namespace UnityEngine
{
	[System.Flags]
	public enum CollisionFlags
	{
		None = 0,
		Sides = 1,
		Above = 2,
		Below = 4
	}

	/// <summary>
	/// Unity's ControllerColliderHit also gives controller, collider, rigidbody, moveDirection and
	/// moveLength. This stub keeps only the collider's GameObject and Transform, the point and the
	/// normal.
	/// </summary>
	public class ControllerColliderHit
	{
		Collider m_cCollider;
		Vector3 m_vecPoint;
		Vector3 m_vecNormal;

		internal ControllerColliderHit(Collider cCollider, Vector3 point, Vector3 normal)
		{
			m_cCollider = cCollider;
			m_vecPoint = point;
			m_vecNormal = normal;
		}

		public GameObject gameObject { get { return m_cCollider.gameObject; } }
		public Transform transform { get { return m_cCollider.transform; } }
		public Vector3 point { get { return m_vecPoint; } }
		public Vector3 normal { get { return m_vecNormal; } }
	}

	public class CharacterController : Collider
	{
		const float m_fContactSlop = 0.001f;

		float m_fHeight = 2f;
		float m_fRadius = 0.5f;
		Vector3 m_vecCenter = Vector3.zero;
		Vector3 m_vecVelocity = Vector3.zero;

		public float height
		{
			get { return m_fHeight; }
			set { m_fHeight = value; }
		}

		public float radius
		{
			get { return m_fRadius; }
			set { m_fRadius = value; }
		}

		public Vector3 center
		{
			get { return m_vecCenter; }
			set { m_vecCenter = value; }
		}

		public Vector3 velocity
		{
			get { return m_vecVelocity; }
		}

		/// <summary>
		/// The capsule stays upright whatever the rotation: its box is 2 radius wide and height tall.
		/// </summary>
		internal override Bounds WorldBounds()
		{
			Vector3 vecScale = WorldScale();
			float fRadius = m_fRadius * Mathf.Max(vecScale.x, vecScale.z);
			float fHeight = Mathf.Max(m_fHeight * vecScale.y, fRadius * 2f);
			return new Bounds(transform.TransformPoint(m_vecCenter), new Vector3(fRadius * 2f, fHeight, fRadius * 2f));
		}

		/// <summary>
		/// Moves by the motion, one axis after another (up/down first), stopping at the first
		/// non-trigger collider in the way on each axis. Colliders already overlapping are passed
		/// through. Each collider stopped at gets OnControllerColliderHit sent to this GameObject.
		/// </summary>
		public CollisionFlags Move(Vector3 motion)
		{
			// Unlike Unity's controller, this one has no slopeLimit, stepOffset or skinWidth, so
			// it neither climbs steps nor slides along slopes. A blocking box just cuts the motion
			// short on that axis.
			Bounds cBounds = bounds;
			float[] afMin = { cBounds.min.x, cBounds.min.y, cBounds.min.z };
			float[] afMax = { cBounds.max.x, cBounds.max.y, cBounds.max.z };
			float[] afMotion = { motion.x, motion.y, motion.z };
			List<Collider> lstObstacles = new List<Collider>();
			foreach (Collider cCollider in Physics.LiveColliders())
			{
				if (!cCollider.isTrigger && cCollider.gameObject != gameObject && !Physics.Ignores(this, cCollider))
				{
					lstObstacles.Add(cCollider);
				}
			}
			CollisionFlags eFlags = CollisionFlags.None;
			List<ControllerColliderHit> lstHits = new List<ControllerColliderHit>();
			int[] anAxisOrder = { 1, 0, 2 };
			foreach (int nAxis in anAxisOrder)
			{
				if (afMotion[nAxis] == 0f)
				{
					continue;
				}
				bool bNegative = afMotion[nAxis] < 0f;
				Collider cBlocker = null;
				float[] afObMin = null;
				float[] afObMax = null;
				foreach (Collider cObstacle in lstObstacles)
				{
					Bounds cOb = cObstacle.bounds;
					float[] afMinO = { cOb.min.x, cOb.min.y, cOb.min.z };
					float[] afMaxO = { cOb.max.x, cOb.max.y, cOb.max.z };
					if (!OverlapsBesides(nAxis, afMin, afMax, afMinO, afMaxO))
					{
						continue;
					}
					if (bNegative && afMaxO[nAxis] <= afMin[nAxis] + m_fContactSlop && afMaxO[nAxis] - afMin[nAxis] > afMotion[nAxis])
					{
						afMotion[nAxis] = afMaxO[nAxis] - afMin[nAxis];
						cBlocker = cObstacle;
						afObMin = afMinO;
						afObMax = afMaxO;
					}
					else if (!bNegative && afMinO[nAxis] >= afMax[nAxis] - m_fContactSlop && afMinO[nAxis] - afMax[nAxis] < afMotion[nAxis])
					{
						afMotion[nAxis] = afMinO[nAxis] - afMax[nAxis];
						cBlocker = cObstacle;
						afObMin = afMinO;
						afObMax = afMaxO;
					}
				}
				afMin[nAxis] += afMotion[nAxis];
				afMax[nAxis] += afMotion[nAxis];
				if (cBlocker != null)
				{
					eFlags |= nAxis != 1 ? CollisionFlags.Sides : (bNegative ? CollisionFlags.Below : CollisionFlags.Above);
					float[] afPoint = new float[3];
					float[] afNormal = new float[3];
					for (int i = 0; i < 3; i++)
					{
						afPoint[i] = Mathf.Clamp((afMin[i] + afMax[i]) * 0.5f, afObMin[i], afObMax[i]);
					}
					afPoint[nAxis] = bNegative ? afMin[nAxis] : afMax[nAxis];
					afNormal[nAxis] = bNegative ? 1f : -1f;
					lstHits.Add(new ControllerColliderHit(cBlocker, new Vector3(afPoint[0], afPoint[1], afPoint[2]), new Vector3(afNormal[0], afNormal[1], afNormal[2])));
				}
			}
			Vector3 vecMoved = new Vector3(afMotion[0], afMotion[1], afMotion[2]);
			transform.position = transform.position + vecMoved;
			m_vecVelocity = Time.deltaTime > 0f ? vecMoved / Time.deltaTime : Vector3.zero;
			foreach (ControllerColliderHit cHit in lstHits)
			{
				SendMessage("OnControllerColliderHit", cHit, SendMessageOptions.DontRequireReceiver);
			}
			return eFlags;
		}

		static bool OverlapsBesides(int nAxis, float[] afMin, float[] afMax, float[] afMinO, float[] afMaxO)
		{
			for (int i = 0; i < 3; i++)
			{
				if (i != nAxis && (afMin[i] >= afMaxO[i] - m_fContactSlop || afMinO[i] >= afMax[i] - m_fContactSlop))
				{
					return false;
				}
			}
			return true;
		}
	}
}
