// Stand-in for UnityEngine.Transform (Unity 4): parent/children hierarchy with real local/world maths.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform m_parent;
		internal List<Transform> m_lstChildren = new List<Transform>();
		internal Vector3 m_vecLocalPosition = Vector3.zero;
		internal Quaternion m_qLocalRotation = Quaternion.identity;
		internal Vector3 m_vecLocalScale = Vector3.one;

		internal Transform()
		{
		}

		public Vector3 localPosition
		{
			get { return m_vecLocalPosition; }
			set { m_vecLocalPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return m_qLocalRotation; }
			set { m_qLocalRotation = value; }
		}

		public Vector3 localScale
		{
			get { return m_vecLocalScale; }
			set { m_vecLocalScale = value; }
		}

		public Vector3 position
		{
			get { return (object)m_parent == null ? m_vecLocalPosition : m_parent.TransformPoint(m_vecLocalPosition); }
			set { m_vecLocalPosition = (object)m_parent == null ? value : m_parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return (object)m_parent == null ? m_qLocalRotation : m_parent.rotation * m_qLocalRotation; }
			set { m_qLocalRotation = (object)m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
			set { rotation = Quaternion.LookRotation(value); }
		}

		// Keeps the world position, rotation and (approximately) scale, as Unity 4 does.
		public Transform parent
		{
			get { return m_parent; }
			set
			{
				if ((object)value == (object)m_parent)
				{
					return;
				}
				for (Transform t = value; (object)t != null; t = t.m_parent)
				{
					if (t == this)
					{
						Debug.LogError("Can't make " + name + " a child of itself");
						return;
					}
				}
				Vector3 vecPosition = position;
				Quaternion qRotation = rotation;
				Vector3 vecScale = LossyScale();
				bool bWasActive = m_gameObject.activeInHierarchy;
				if ((object)m_parent != null)
				{
					m_parent.m_lstChildren.Remove(this);
				}
				m_parent = value;
				if ((object)m_parent != null)
				{
					m_parent.m_lstChildren.Add(this);
				}
				position = vecPosition;
				rotation = qRotation;
				Vector3 vecParentScale = (object)m_parent == null ? Vector3.one : m_parent.LossyScale();
				m_vecLocalScale = new Vector3(Divide(vecScale.x, vecParentScale.x), Divide(vecScale.y, vecParentScale.y), Divide(vecScale.z, vecParentScale.z));
				if (bWasActive != m_gameObject.activeInHierarchy)
				{
					FrameLoop.ActiveChanged(m_gameObject, !bWasActive);
				}
			}
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while ((object)t.m_parent != null)
				{
					t = t.m_parent;
				}
				return t;
			}
		}

		public int childCount { get { return m_lstChildren.Count; } }

		/// <summary>
		/// An index out of range throws the list's ArgumentOutOfRangeException here, where Unity
		/// throws a UnityException.
		/// </summary>
		public Transform GetChild(int index)
		{
			return m_lstChildren[index];
		}

		// A direct child by name, or a path of names ("a/b"); inactive children are found too.
		public Transform Find(string name)
		{
			Transform cCurrent = this;
			foreach (string strPart in name.Split('/'))
			{
				Transform cNext = null;
				for (int i = 0; i < cCurrent.m_lstChildren.Count; i++)
				{
					if (cCurrent.m_lstChildren[i].m_gameObject.m_strName == strPart)
					{
						cNext = cCurrent.m_lstChildren[i];
						break;
					}
				}
				if ((object)cNext == null)
				{
					return null;
				}
				cCurrent = cNext;
			}
			return cCurrent;
		}

		public Transform FindChild(string name)
		{
			return Find(name);
		}

		public IEnumerator GetEnumerator()
		{
			return new List<Transform>(m_lstChildren).GetEnumerator();
		}

		public Vector3 TransformPoint(Vector3 position)
		{
			Vector3 vecParentSpace = m_qLocalRotation * Vector3.Scale(m_vecLocalScale, position) + m_vecLocalPosition;
			return (object)m_parent == null ? vecParentSpace : m_parent.TransformPoint(vecParentSpace);
		}

		public Vector3 InverseTransformPoint(Vector3 position)
		{
			Vector3 vecParentSpace = (object)m_parent == null ? position : m_parent.InverseTransformPoint(position);
			Vector3 v = Quaternion.Inverse(m_qLocalRotation) * (vecParentSpace - m_vecLocalPosition);
			return new Vector3(Divide(v.x, m_vecLocalScale.x), Divide(v.y, m_vecLocalScale.y), Divide(v.z, m_vecLocalScale.z));
		}

		public Vector3 TransformDirection(Vector3 direction)
		{
			return rotation * direction;
		}

		public Vector3 InverseTransformDirection(Vector3 direction)
		{
			return Quaternion.Inverse(rotation) * direction;
		}

		public void Rotate(Vector3 eulerAngles, Space relativeTo = Space.Self)
		{
			Quaternion qRotation = Quaternion.Euler(eulerAngles);
			if (relativeTo == Space.Self)
			{
				m_qLocalRotation = m_qLocalRotation * qRotation;
			}
			else
			{
				rotation = qRotation * rotation;
			}
		}

		public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo = Space.Self)
		{
			Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo);
		}

		public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self)
		{
			if (relativeTo == Space.Self)
			{
				m_qLocalRotation = m_qLocalRotation * Quaternion.AngleAxis(angle, axis);
			}
			else
			{
				rotation = Quaternion.AngleAxis(angle, axis) * rotation;
			}
		}

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion qRotation = Quaternion.AngleAxis(angle, axis);
			position = point + qRotation * (position - point);
			rotation = qRotation * rotation;
		}

		public void Translate(Vector3 translation, Space relativeTo = Space.Self)
		{
			position = position + (relativeTo == Space.Self ? TransformDirection(translation) : translation);
		}

		public void Translate(float x, float y, float z, Space relativeTo = Space.Self)
		{
			Translate(new Vector3(x, y, z), relativeTo);
		}

		public void LookAt(Vector3 worldPosition)
		{
			LookAt(worldPosition, Vector3.up);
		}

		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 vecForward = worldPosition - position;
			if (vecForward.sqrMagnitude > 0f)
			{
				rotation = Quaternion.LookRotation(vecForward, worldUp);
			}
		}

		/// <summary>
		/// Unity exposes this as the public lossyScale property; here it is an internal method, so
		/// code that reads lossyScale does not compile against this stub.
		/// </summary>
		internal Vector3 LossyScale()
		{
			return (object)m_parent == null ? m_vecLocalScale : Vector3.Scale(m_parent.LossyScale(), m_vecLocalScale);
		}

		static float Divide(float a, float b)
		{
			return b == 0f ? 0f : a / b;
		}
	}
}
