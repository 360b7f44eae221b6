// Stand-in for UnityEngine.Physics, RaycastHit and LayerMask (Unity 4): casts against the colliders' world bounds, layer and pair ignores, falling bodies and their collisions, trigger events.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Physics
	{
		const int m_nDefaultRaycastLayers = ~(1 << 2);
		// How near two bounds count as touching.
		const float m_fSkin = 0.001f;

		static Vector3 m_vecGravity = new Vector3(0f, -9.81f, 0f);
		static int[] m_anIgnoredLayers = new int[32];
		static List<Collider[]> m_lstIgnoredPairs = new List<Collider[]>();
		static Dictionary<long, Collider[]> m_dicTriggerPairs = new Dictionary<long, Collider[]>();
		static HashSet<long> m_setContacts = new HashSet<long>();

		/// <summary>
		/// For FrameLoop.Reset: gravity, layer and pair ignores and trigger pairs as at start.
		/// </summary>
		internal static void Reset()
		{
			m_vecGravity = new Vector3(0f, -9.81f, 0f);
			m_anIgnoredLayers = new int[32];
			m_lstIgnoredPairs.Clear();
			m_dicTriggerPairs.Clear();
			m_setContacts.Clear();
		}

		public static Vector3 gravity
		{
			get { return m_vecGravity; }
			set { m_vecGravity = value; }
		}

		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
		{
			for (int i = m_lstIgnoredPairs.Count - 1; i >= 0; i--)
			{
				if (IsPair(m_lstIgnoredPairs[i], collider1, collider2))
				{
					m_lstIgnoredPairs.RemoveAt(i);
				}
			}
			if (ignore)
			{
				m_lstIgnoredPairs.Add(new Collider[] { collider1, collider2 });
			}
		}

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			if (ignore)
			{
				m_anIgnoredLayers[layer1] |= 1 << layer2;
				m_anIgnoredLayers[layer2] |= 1 << layer1;
			}
			else
			{
				m_anIgnoredLayers[layer1] &= ~(1 << layer2);
				m_anIgnoredLayers[layer2] &= ~(1 << layer1);
			}
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float distance, int layerMask)
		{
			RaycastHit hit;
			return Raycast(origin, direction, out hit, distance, layerMask);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask = m_nDefaultRaycastLayers)
		{
			return SphereCast(origin, 0f, direction, out hitInfo, distance, layerMask);
		}

		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			List<RaycastHit> lstHits = Cast(origin, radius, direction, distance, layerMask);
			hitInfo = lstHits.Count > 0 ? lstHits[0] : new RaycastHit();
			return lstHits.Count > 0;
		}

		public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float distance, int layerMask)
		{
			return Cast(origin, radius, direction, distance, layerMask).ToArray();
		}

		/// <summary>
		/// Sweeps a sphere of the radius (0 for a ray) against every live collider's world bounds grown by
		/// the radius. Colliders that hold the start point are not hit, as in Unity. Nearest first.
		/// </summary>
		static List<RaycastHit> Cast(Vector3 origin, float radius, Vector3 direction, float distance, int layerMask)
		{
			List<RaycastHit> lstHits = new List<RaycastHit>();
			Vector3 vecDir = direction.normalized;
			if (vecDir == Vector3.zero)
			{
				return lstHits;
			}
			Vector3 vecGrow = new Vector3(radius, radius, radius);
			foreach (Collider cCollider in LiveColliders())
			{
				if ((layerMask & (1 << cCollider.gameObject.layer)) == 0)
				{
					continue;
				}
				Bounds cBounds = cCollider.bounds;
				float fEnter;
				Vector3 vecNormal;
				if (RayBox(origin, vecDir, cBounds.min - vecGrow, cBounds.max + vecGrow, out fEnter, out vecNormal) && fEnter <= distance)
				{
					lstHits.Add(new RaycastHit(origin + vecDir * fEnter - vecNormal * radius, vecNormal, fEnter, cCollider));
				}
			}
			lstHits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return lstHits;
		}

		/// <summary>
		/// Slab test of a ray against an axis-aligned box: the entry distance and the normal of the face
		/// entered. False when the box is missed, behind, or holds the origin.
		/// </summary>
		static bool RayBox(Vector3 origin, Vector3 dir, Vector3 min, Vector3 max, out float fEnter, out Vector3 vecNormal)
		{
			fEnter = float.NegativeInfinity;
			vecNormal = Vector3.zero;
			float fExit = float.PositiveInfinity;
			float[] afOrigin = { origin.x, origin.y, origin.z };
			float[] afDir = { dir.x, dir.y, dir.z };
			float[] afMin = { min.x, min.y, min.z };
			float[] afMax = { max.x, max.y, max.z };
			int nAxis = -1;
			for (int i = 0; i < 3; i++)
			{
				if (Mathf.Abs(afDir[i]) < 1e-8f)
				{
					if (afOrigin[i] < afMin[i] || afOrigin[i] > afMax[i])
					{
						return false;
					}
					continue;
				}
				float t1 = (afMin[i] - afOrigin[i]) / afDir[i];
				float t2 = (afMax[i] - afOrigin[i]) / afDir[i];
				if (t1 > t2)
				{
					float t = t1;
					t1 = t2;
					t2 = t;
				}
				if (t1 > fEnter)
				{
					fEnter = t1;
					nAxis = i;
				}
				fExit = Mathf.Min(fExit, t2);
				if (fEnter > fExit)
				{
					return false;
				}
			}
			if (nAxis < 0 || fEnter < 0f)
			{
				return false;
			}
			float[] afNormal = new float[3];
			afNormal[nAxis] = afDir[nAxis] > 0f ? -1f : 1f;
			vecNormal = new Vector3(afNormal[0], afNormal[1], afNormal[2]);
			return true;
		}

		/// <summary>
		/// The enabled colliders of active objects.
		/// </summary>
		internal static List<Collider> LiveColliders()
		{
			List<Collider> lstColliders = new List<Collider>();
			foreach (Object cObject in Object.FindObjectsOfType(typeof(Collider)))
			{
				Collider cCollider = (Collider)cObject;
				if (cCollider.enabled && cCollider.gameObject.activeInHierarchy)
				{
					lstColliders.Add(cCollider);
				}
			}
			return lstColliders;
		}

		/// <summary>
		/// True when the two colliders don't meet: their layers are set apart or the pair is ignored.
		/// </summary>
		internal static bool Ignores(Collider a, Collider b)
		{
			if ((m_anIgnoredLayers[a.gameObject.layer & 31] & (1 << b.gameObject.layer)) != 0)
			{
				return true;
			}
			foreach (Collider[] acPair in m_lstIgnoredPairs)
			{
				if (IsPair(acPair, a, b))
				{
					return true;
				}
			}
			return false;
		}

		static bool IsPair(Collider[] acPair, Collider a, Collider b)
		{
			return ((object)acPair[0] == a && (object)acPair[1] == b) || ((object)acPair[0] == b && (object)acPair[1] == a);
		}

		/// <summary>
		/// Called once a frame: a trigger collider whose world bounds meet another collider's sends
		/// OnTriggerEnter, then OnTriggerStay each frame, then OnTriggerExit when they part or one side
		/// is disabled, to both GameObjects. A destroyed side just drops the pair.
		/// </summary>
		internal static void ProcessTriggers()
		{
			List<Collider> lstColliders = LiveColliders();
			Dictionary<long, Collider[]> dicNow = new Dictionary<long, Collider[]>();
			for (int i = 0; i < lstColliders.Count; i++)
			{
				for (int j = i + 1; j < lstColliders.Count; j++)
				{
					Collider a = lstColliders[i];
					Collider b = lstColliders[j];
					if ((!a.isTrigger && !b.isTrigger) || a.gameObject == b.gameObject || Ignores(a, b))
					{
						continue;
					}
					if (a.bounds.Intersects(b.bounds))
					{
						dicNow[PairKey(a, b)] = new Collider[] { a, b };
					}
				}
			}
			foreach (KeyValuePair<long, Collider[]> kvPair in m_dicTriggerPairs)
			{
				if (!dicNow.ContainsKey(kvPair.Key))
				{
					Send(kvPair.Value, "OnTriggerExit");
				}
			}
			foreach (KeyValuePair<long, Collider[]> kvPair in dicNow)
			{
				Send(kvPair.Value, m_dicTriggerPairs.ContainsKey(kvPair.Key) ? "OnTriggerStay" : "OnTriggerEnter");
			}
			m_dicTriggerPairs = dicNow;
		}

		/// <summary>
		/// Called each fixed step before the triggers: a non-kinematic body falls with gravity and moves by
		/// its velocity, frozen axes kept. When its collider's bounds would meet a non-trigger collider on
		/// the way, it stops against the nearest one; a pair that comes into contact sends OnCollisionEnter
		/// to both sides. A body that can't move at all sleeps. No bounce, friction or rotation.
		/// </summary>
		internal static void StepBodies()
		{
			List<Collider> lstColliders = LiveColliders();
			HashSet<long> setNow = new HashSet<long>();
			float fDeltaTime = Time.fixedDeltaTime;
			foreach (Object cObject in Object.FindObjectsOfType(typeof(Rigidbody)))
			{
				Rigidbody cBody = (Rigidbody)cObject;
				if (cBody.isKinematic || cBody.IsSleeping() || !cBody.gameObject.activeInHierarchy)
				{
					continue;
				}
				Vector3 vecVelocity = cBody.useGravity ? cBody.velocity + m_vecGravity * fDeltaTime : cBody.velocity;
				if ((cBody.constraints & RigidbodyConstraints.FreezePositionX) != 0)
				{
					vecVelocity.x = 0f;
				}
				if ((cBody.constraints & RigidbodyConstraints.FreezePositionZ) != 0)
				{
					vecVelocity.z = 0f;
				}
				Collider cCollider = cBody.collider;
				bool bCollides = cBody.detectCollisions && cCollider != null && cCollider.enabled && !cCollider.isTrigger;
				Vector3 vecDir = vecVelocity.normalized;
				float fDistance = vecVelocity.magnitude * fDeltaTime;
				float fFree = fDistance;
				if (bCollides)
				{
					Bounds cBounds = cCollider.bounds;
					foreach (Collider cOther in lstColliders)
					{
						float fEnter;
						Vector3 vecNormal;
						if (Meets(cCollider, cOther) && RayBox(cBounds.center - vecDir * m_fSkin, vecDir, cOther.bounds.min - cBounds.extents, cOther.bounds.max + cBounds.extents, out fEnter, out vecNormal))
						{
							fFree = Mathf.Min(fFree, Mathf.Max(0f, fEnter - m_fSkin));
						}
					}
				}
				if (fFree > 0f)
				{
					cBody.position = cBody.position + vecDir * fFree;
				}
				cBody.velocity = fFree < fDistance ? Vector3.zero : vecVelocity;
				if (fFree <= 0f && fDistance > 0f)
				{
					cBody.Sleep();
				}
				if (!bCollides)
				{
					continue;
				}
				Bounds cTouch = cCollider.bounds;
				cTouch.extents = cTouch.extents + Vector3.one * m_fSkin;
				foreach (Collider cOther in lstColliders)
				{
					long nKey = PairKey(cCollider, cOther);
					if (!Meets(cCollider, cOther) || !cTouch.Intersects(cOther.bounds) || !setNow.Add(nKey) || m_setContacts.Contains(nKey))
					{
						continue;
					}
					Vector3 vecPoint = Vector3.Max(cOther.bounds.min, Vector3.Min(cOther.bounds.max, cTouch.center));
					Vector3 vecRelative = cOther.rigidbody != null ? vecVelocity - cOther.rigidbody.velocity : vecVelocity;
					cCollider.SendMessage("OnCollisionEnter", new Collision(cOther, vecPoint, vecRelative), SendMessageOptions.DontRequireReceiver);
					if (cCollider != null && cOther != null)
					{
						cOther.SendMessage("OnCollisionEnter", new Collision(cCollider, vecPoint, vecRelative), SendMessageOptions.DontRequireReceiver);
					}
				}
			}
			m_setContacts = setNow;
		}

		// A non-trigger collider of another GameObject that the collider does not ignore.
		static bool Meets(Collider cCollider, Collider cOther)
		{
			return !cOther.isTrigger && cOther.gameObject != cCollider.gameObject && !Ignores(cCollider, cOther);
		}

		static long PairKey(Collider a, Collider b)
		{
			long nA = a.GetInstanceID();
			long nB = b.GetInstanceID();
			return nA < nB ? (nA << 32) ^ (uint)nB : (nB << 32) ^ (uint)nA;
		}

		static void Send(Collider[] acPair, string strMessage)
		{
			if (acPair[0] == null || acPair[1] == null)
			{
				return;
			}
			acPair[0].SendMessage(strMessage, acPair[1], SendMessageOptions.DontRequireReceiver);
			if (acPair[0] != null && acPair[1] != null)
			{
				acPair[1].SendMessage(strMessage, acPair[0], SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	public struct RaycastHit
	{
		Vector3 m_vecPoint;
		Vector3 m_vecNormal;
		float m_fDistance;
		Collider m_cCollider;

		internal RaycastHit(Vector3 point, Vector3 normal, float distance, Collider cCollider)
		{
			m_vecPoint = point;
			m_vecNormal = normal;
			m_fDistance = distance;
			m_cCollider = cCollider;
		}

		public Vector3 point { get { return m_vecPoint; } }
		public Vector3 normal { get { return m_vecNormal; } }
		public float distance { get { return m_fDistance; } }
		public Collider collider { get { return m_cCollider; } }
		public Transform transform { get { return m_cCollider != null ? m_cCollider.transform : null; } }
	}

	public struct LayerMask
	{
		static string[] m_astrLayerNames = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };

		public static int NameToLayer(string layerName)
		{
			for (int i = 0; i < m_astrLayerNames.Length; i++)
			{
				if (m_astrLayerNames[i] == layerName)
				{
					return i;
				}
			}
			return -1;
		}
	}
}
