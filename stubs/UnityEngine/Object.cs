// Stand-in for UnityEngine.Object (Unity 4): names, Unity's null semantics, Instantiate, Destroy, Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int m_nNextInstanceID = 1;

		internal string m_strName = "";
		internal bool m_bDestroyed;
		/// <summary>
		/// IDs here count up from 1 in creation order for every object; Unity gives objects created
		/// at run time negative instance IDs.
		/// </summary>
		int m_nInstanceID = m_nNextInstanceID++;

		public string name
		{
			get
			{
				Component cComponent = this as Component;
				if ((object)cComponent != null && (object)cComponent.m_gameObject != null)
				{
					return cComponent.m_gameObject.m_strName;
				}
				return m_strName;
			}
			set
			{
				Component cComponent = this as Component;
				if ((object)cComponent != null && (object)cComponent.m_gameObject != null)
				{
					cComponent.m_gameObject.m_strName = value;
					return;
				}
				m_strName = value;
			}
		}

		public HideFlags hideFlags { get; set; }

		public int GetInstanceID()
		{
			return m_nInstanceID;
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		public override bool Equals(object other)
		{
			Object cOther = other as Object;
			if ((object)cOther == null && other != null)
			{
				return false;
			}
			return this == cOther;
		}

		public override int GetHashCode()
		{
			return m_nInstanceID;
		}

		static bool IsNull(Object o)
		{
			return (object)o == null || o.m_bDestroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool bANull = IsNull(a);
			bool bBNull = IsNull(b);
			if (bANull || bBNull)
			{
				return bANull && bBNull;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object exists)
		{
			return !IsNull(exists);
		}

		// Copies a GameObject tree (or the tree of a component, returning the copy of that component) into the scene.
		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)InstantiateObject(original);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object cCopy = InstantiateObject(original, true, position, rotation);
			return cCopy;
		}

		static Object InstantiateObject(Object original, bool bPlace = false, Vector3 position = default(Vector3), Quaternion rotation = default(Quaternion))
		{
			if (IsNull(original))
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject cSourceGO = original as GameObject;
			Component cSourceComponent = original as Component;
			if ((object)cSourceComponent != null)
			{
				cSourceGO = cSourceComponent.m_gameObject;
			}
			if ((object)cSourceGO == null)
			{
				// This is a shallow copy, so arrays, lists and class-typed fields stay shared with
				// the original. Unity's Instantiate of such an object, a ScriptableObject for
				// example, goes through its serializer and gives the clone copies of its own.
				Object cClone = (Object)original.MemberwiseClone();
				cClone.m_nInstanceID = m_nNextInstanceID++;
				cClone.m_strName = original.m_strName + "(Clone)";
				return cClone;
			}
			Dictionary<Object, Object> dicMap = new Dictionary<Object, Object>(new ReferenceComparer());
			FrameLoop.BeginDefer();
			try
			{
				GameObject cCopy = ObjectCloner.CloneTree(cSourceGO, dicMap);
				cCopy.m_strName = cSourceGO.m_strName + "(Clone)";
				// The copy is a root: where the original is in the world, or where the caller places it.
				cCopy.transform.position = bPlace ? position : cSourceGO.transform.position;
				cCopy.transform.rotation = bPlace ? rotation : cSourceGO.transform.rotation;
			}
			finally
			{
				FrameLoop.EndDefer();
			}
			return dicMap[original];
		}

		// Takes effect at the end of the frame.
		public static void Destroy(Object obj)
		{
			if ((object)obj != null)
			{
				FrameLoop.QueueDestroy(obj);
			}
		}

		public static void DestroyImmediate(Object obj)
		{
			if ((object)obj != null)
			{
				FrameLoop.DestroyNow(obj);
			}
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject cGO = target as GameObject;
			Component cComponent = target as Component;
			if ((object)cComponent != null)
			{
				cGO = cComponent.m_gameObject;
			}
			if ((object)cGO != null)
			{
				cGO.transform.root.gameObject.m_bDontDestroyOnLoad = true;
			}
		}

		// Active scene objects only (no assets, no inactive objects), base classes and interfaces included.
		public static Object FindObjectOfType(Type type)
		{
			Object[] acFound = FindObjectsOfType(type);
			return acFound.Length > 0 ? acFound[0] : null;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> lstFound = new List<Object>();
			foreach (GameObject cGO in FrameLoop.AllGameObjects)
			{
				if (!cGO.activeInHierarchy)
				{
					continue;
				}
				if (type.IsInstanceOfType(cGO))
				{
					lstFound.Add(cGO);
				}
				for (int i = 0; i < cGO.m_lstComponents.Count; i++)
				{
					if (type.IsInstanceOfType(cGO.m_lstComponents[i]))
					{
						lstFound.Add(cGO.m_lstComponents[i]);
					}
				}
			}
			if (!typeof(Object).IsAssignableFrom(type))
			{
				return lstFound.ToArray();
			}
			// As in Unity, the array holds the type asked for, so "FindObjectsOfType(typeof(Camera)) as Camera[]" works.
			Object[] acFound = (Object[])Array.CreateInstance(type, lstFound.Count);
			lstFound.CopyTo(acFound);
			return acFound;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			Object[] acFound = FindObjectsOfType(typeof(T));
			T[] atFound = new T[acFound.Length];
			Array.Copy(acFound, atFound, acFound.Length);
			return atFound;
		}

		internal sealed class ReferenceComparer : IEqualityComparer<Object>
		{
			public bool Equals(Object a, Object b) { return ReferenceEquals(a, b); }
			public int GetHashCode(Object o) { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(o); }
		}
	}
}
