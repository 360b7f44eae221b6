// Stand-in for UnityEngine.Component and Behaviour (Unity 4): the GameObject's parts, Unity 4 shortcuts, messages.
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_gameObject;

		public GameObject gameObject { get { return m_gameObject; } }
		public Transform transform { get { return m_gameObject.m_transform; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Light light { get { return GetComponent<Light>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }

		// Unity 4's obsolete flag of the GameObject: reads activeInHierarchy, writes SetActive.
		public bool active
		{
			get { return m_gameObject.activeInHierarchy; }
			set { m_gameObject.SetActive(value); }
		}

		public bool CompareTag(string tag)
		{
			return m_gameObject.CompareTag(tag);
		}

		public Component GetComponent(Type type)
		{
			return m_gameObject.GetComponent(type);
		}

		/// <summary>
		/// Unlike Unity 4, where T must be a Component, T has no constraint here or in the two
		/// InChildren methods below, so an interface type compiles.
		/// </summary>
		public T GetComponent<T>()
		{
			return m_gameObject.GetComponent<T>();
		}

		public Component GetComponent(string type)
		{
			return m_gameObject.GetComponent(type);
		}

		public T GetComponentInChildren<T>()
		{
			return m_gameObject.GetComponentInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			return m_gameObject.GetComponentsInChildren<T>(includeInactive);
		}

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			ScriptMessages.Send(m_gameObject, methodName, value, options);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			ScriptMessages.Send(m_gameObject, methodName, null, options);
		}

		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			ScriptMessages.Broadcast(m_gameObject, methodName, parameter, options);
		}
	}

	public class Behaviour : Component
	{
		internal bool m_bEnabled = true;

		// A MonoBehaviour gets OnEnable/OnDisable when this changes while its GameObject is active.
		public bool enabled
		{
			get { return m_bEnabled; }
			set
			{
				if (m_bEnabled == value)
				{
					return;
				}
				m_bEnabled = value;
				MonoBehaviour cBehaviour = this as MonoBehaviour;
				if ((object)cBehaviour != null)
				{
					FrameLoop.EnabledChanged(cBehaviour);
				}
			}
		}
	}
}
