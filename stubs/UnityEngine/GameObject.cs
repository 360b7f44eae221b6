// Stand-in for UnityEngine.GameObject (Unity 4): components, activation, tags and layers, Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal List<Component> m_lstComponents = new List<Component>();
		internal Transform m_transform;
		internal bool m_bActiveSelf = true;
		internal bool m_bDontDestroyOnLoad;
		internal bool m_bPrefab;
		internal string m_strTag = "Untagged";
		int m_nLayer;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			m_strName = name;
			m_transform = new Transform();
			m_transform.m_gameObject = this;
			m_lstComponents.Add(m_transform);
			FrameLoop.Register(this);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return m_transform; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Light light { get { return GetComponent<Light>(); } }

		public int layer
		{
			get { return m_nLayer; }
			// Any int is kept as it is; Unity reports an error for a layer outside 0 to 31 and
			// keeps the old one.
			set { m_nLayer = value; }
		}

		public string tag
		{
			get { return m_strTag; }
			// Any string is taken as it is; Unity throws for a tag that is not defined in the tag
			// manager.
			set { m_strTag = value; }
		}

		public bool CompareTag(string tag)
		{
			// A tag that is not defined just gives false here; Unity also reports an error for it.
			return m_strTag == tag;
		}

		public bool activeSelf { get { return m_bActiveSelf; } }

		public bool activeInHierarchy
		{
			get { return m_bActiveSelf && (m_transform.m_parent == null || m_transform.m_parent.m_gameObject.activeInHierarchy); }
		}

		// A prefab (asset) and everything under it: not in the scene.
		internal bool IsAsset
		{
			get { return m_transform.root.m_gameObject.m_bPrefab; }
		}

		public void SetActive(bool value)
		{
			if (m_bActiveSelf == value)
			{
				return;
			}
			bool bWasActive = activeInHierarchy;
			m_bActiveSelf = value;
			if (bWasActive != activeInHierarchy)
			{
				FrameLoop.ActiveChanged(this, !bWasActive);
			}
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(string className)
		{
			Type type = FindComponentType(className);
			return type == null ? null : AddComponent(type);
		}

		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent cRequire in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				Type[] atRequired = { cRequire.m_Type0, cRequire.m_Type1, cRequire.m_Type2 };
				foreach (Type tRequired in atRequired)
				{
					if (tRequired != null && !tRequired.IsAbstract && GetComponent(tRequired) == null)
					{
						AddComponent(tRequired);
					}
				}
			}
			Component cComponent = (Component)Activator.CreateInstance(componentType, true);
			cComponent.m_gameObject = this;
			m_lstComponents.Add(cComponent);
			MonoBehaviour cBehaviour = cComponent as MonoBehaviour;
			if ((object)cBehaviour != null)
			{
				ObjectCloner.FillSerializedFields(cBehaviour, componentType, 0);
				FrameLoop.Added(cBehaviour);
			}
			return cComponent;
		}

		static Dictionary<string, Type> m_dicComponentTypes = new Dictionary<string, Type>();

		static Type FindComponentType(string className)
		{
			Type type;
			if (m_dicComponentTypes.TryGetValue(className, out type))
			{
				return type;
			}
			foreach (System.Reflection.Assembly cAssembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] atTypes;
				try
				{
					atTypes = cAssembly.GetTypes();
				}
				catch (System.Reflection.ReflectionTypeLoadException e)
				{
					atTypes = e.Types;
				}
				foreach (Type t in atTypes)
				{
					if (t != null && t.Name == className && typeof(Component).IsAssignableFrom(t))
					{
						type = t;
					}
				}
				if (type != null)
				{
					break;
				}
			}
			m_dicComponentTypes[className] = type;
			return type;
		}

		public Component GetComponent(Type type)
		{
			for (int i = 0; i < m_lstComponents.Count; i++)
			{
				if (!m_lstComponents[i].m_bDestroyed && type.IsInstanceOfType(m_lstComponents[i]))
				{
					return m_lstComponents[i];
				}
			}
			return null;
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(string type)
		{
			for (int i = 0; i < m_lstComponents.Count; i++)
			{
				if (!m_lstComponents[i].m_bDestroyed && m_lstComponents[i].GetType().Name == type)
				{
					return m_lstComponents[i];
				}
			}
			return null;
		}

		internal void CollectComponents(Type type, bool bChildren, bool bIncludeInactive, List<Component> lstOut)
		{
			if (!bIncludeInactive && !activeInHierarchy)
			{
				return;
			}
			for (int i = 0; i < m_lstComponents.Count; i++)
			{
				if (!m_lstComponents[i].m_bDestroyed && type.IsInstanceOfType(m_lstComponents[i]))
				{
					lstOut.Add(m_lstComponents[i]);
				}
			}
			if (bChildren)
			{
				List<Transform> lstChildren = m_transform.m_lstChildren;
				for (int i = 0; i < lstChildren.Count; i++)
				{
					lstChildren[i].m_gameObject.CollectComponents(type, true, bIncludeInactive, lstOut);
				}
			}
		}

		public T GetComponentInChildren<T>()
		{
			List<Component> lstFound = new List<Component>();
			CollectComponents(typeof(T), true, false, lstFound);
			return lstFound.Count > 0 ? (T)(object)lstFound[0] : default(T);
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> lstFound = new List<Component>();
			CollectComponents(type, true, includeInactive, lstFound);
			return lstFound.ToArray();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<Component> lstFound = new List<Component>();
			CollectComponents(typeof(T), true, includeInactive, lstFound);
			T[] atFound = new T[lstFound.Count];
			for (int i = 0; i < atFound.Length; i++)
			{
				atFound[i] = (T)(object)lstFound[i];
			}
			return atFound;
		}

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			ScriptMessages.Send(this, methodName, value, options);
		}

		// By name, or by path ("A/B/C", a leading '/' means A is a root); active objects only.
		public static GameObject Find(string name)
		{
			string[] astrPath = name.TrimStart('/').Split('/');
			bool bRootOnly = name.StartsWith("/");
			string strRest = astrPath.Length > 1 ? name.TrimStart('/').Substring(astrPath[0].Length + 1) : null;
			foreach (GameObject cGO in FrameLoop.AllGameObjects)
			{
				if (cGO.m_strName != astrPath[0] || !cGO.activeInHierarchy || (bRootOnly && cGO.m_transform.m_parent != null))
				{
					continue;
				}
				if (strRest == null)
				{
					return cGO;
				}
				Transform cFound = cGO.m_transform.Find(strRest);
				if (cFound != null && cFound.m_gameObject.activeInHierarchy)
				{
					return cFound.m_gameObject;
				}
			}
			return null;
		}
	}
}
