// Stand-in for Unity's Instantiate copying: a GameObject tree with its components' serialized fields, references inside the tree remapped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class ObjectCloner
	{
		const int m_nMaxDepth = 7;

		internal static GameObject CloneTree(GameObject cSource, Dictionary<Object, Object> dicMap)
		{
			GameObject cCopy = CreateCopies(cSource, null, dicMap);
			foreach (KeyValuePair<Object, Object> kvp in new List<KeyValuePair<Object, Object>>(dicMap))
			{
				Component cSourceComponent = kvp.Key as Component;
				if ((object)cSourceComponent == null || cSourceComponent is Transform)
				{
					continue;
				}
				kvp.Value.hideFlags = cSourceComponent.hideFlags;
				Behaviour cSourceBehaviour = cSourceComponent as Behaviour;
				if ((object)cSourceBehaviour != null)
				{
					((Behaviour)kvp.Value).m_bEnabled = cSourceBehaviour.m_bEnabled;
				}
				CopyFields(cSourceComponent, kvp.Value, cSourceComponent.GetType(), cSourceComponent is MonoBehaviour, 0, dicMap);
			}
			return cCopy;
		}

		// The GameObjects and their components, fields still as the constructors left them.
		static GameObject CreateCopies(GameObject cSource, Transform cParent, Dictionary<Object, Object> dicMap)
		{
			GameObject cCopy = new GameObject(cSource.m_strName);
			cCopy.m_bActiveSelf = cSource.m_bActiveSelf;
			cCopy.layer = cSource.layer;
			cCopy.m_strTag = cSource.m_strTag;
			cCopy.hideFlags = cSource.hideFlags;
			dicMap[cSource] = cCopy;
			Transform cSourceTransform = cSource.m_transform;
			Transform cTransform = cCopy.m_transform;
			dicMap[cSourceTransform] = cTransform;
			cTransform.m_vecLocalPosition = cSourceTransform.m_vecLocalPosition;
			cTransform.m_qLocalRotation = cSourceTransform.m_qLocalRotation;
			cTransform.m_vecLocalScale = cSourceTransform.m_vecLocalScale;
			if ((object)cParent != null)
			{
				cTransform.m_parent = cParent;
				cParent.m_lstChildren.Add(cTransform);
			}
			foreach (Component cSourceComponent in cSource.m_lstComponents)
			{
				if (cSourceComponent is Transform || cSourceComponent.m_bDestroyed)
				{
					continue;
				}
				Component cComponent = (Component)Activator.CreateInstance(cSourceComponent.GetType(), true);
				cComponent.m_gameObject = cCopy;
				cCopy.m_lstComponents.Add(cComponent);
				dicMap[cSourceComponent] = cComponent;
			}
			foreach (Transform cChild in cSourceTransform.m_lstChildren)
			{
				CreateCopies(cChild.m_gameObject, cTransform, dicMap);
			}
			foreach (Component cComponent in cCopy.m_lstComponents)
			{
				if (cComponent is MonoBehaviour)
				{
					FrameLoop.Added((MonoBehaviour)cComponent);
				}
			}
			return cCopy;
		}

		// Scripts get what Unity serializes (public or [SerializeField] fields of serializable types); the engine's own
		// components get all their fields.
		static void CopyFields(object source, object copy, Type type, bool bSerializedOnly, int nDepth, Dictionary<Object, Object> dicMap)
		{
			for (Type t = type; t != null && t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				foreach (FieldInfo cField in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (bSerializedOnly && (cField.IsInitOnly || cField.IsNotSerialized || !IsSerializable(cField.FieldType)
						|| (!cField.IsPublic && !cField.IsDefined(typeof(SerializeField), true))))
					{
						continue;
					}
					cField.SetValue(copy, CloneValue(cField.GetValue(source), bSerializedOnly, nDepth, dicMap));
				}
			}
		}

		static bool IsSerializable(Type type)
		{
			if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type) || type.Namespace == "UnityEngine")
			{
				return true;
			}
			if (type.IsArray)
			{
				// Unity's serializer skips fields of nested array or list types. Here a jagged
				// array or a list of lists passes, because the element type is itself an accepted
				// array or list.
				return type.GetArrayRank() == 1 && IsSerializable(type.GetElementType());
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				return IsSerializable(type.GetGenericArguments()[0]);
			}
			return type.IsDefined(typeof(SerializableAttribute), false) && !type.IsAbstract && !type.IsGenericType
				&& (type.Namespace == null || !type.Namespace.StartsWith("System"));
		}

		// A scene object's script never holds null in a serialized field of a class, array or list type: Unity's
		// serializer makes an empty one (classes filled the same way, to the same depth as copies).
		internal static void FillSerializedFields(object target, Type type, int nDepth)
		{
			for (Type t = type; t != null && t != typeof(object) && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (FieldInfo cField in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					Type tField = cField.FieldType;
					if (cField.IsInitOnly || cField.IsNotSerialized || !IsSerializable(tField) || tField.IsValueType || tField == typeof(string)
						|| typeof(Object).IsAssignableFrom(tField) || (!cField.IsPublic && !cField.IsDefined(typeof(SerializeField), true))
						|| cField.GetValue(target) != null || nDepth >= m_nMaxDepth)
					{
						continue;
					}
					object value;
					if (tField.IsArray)
					{
						value = Array.CreateInstance(tField.GetElementType(), 0);
					}
					else if (tField.IsGenericType)
					{
						value = Activator.CreateInstance(tField);
					}
					else
					{
						value = tField.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
							? Activator.CreateInstance(tField, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(tField);
						FillSerializedFields(value, tField, nDepth + 1);
					}
					cField.SetValue(target, value);
				}
			}
		}

		static object CloneValue(object value, bool bSerializedOnly, int nDepth, Dictionary<Object, Object> dicMap)
		{
			if (value == null)
			{
				return null;
			}
			Object cObject = value as Object;
			if ((object)cObject != null)
			{
				Object cCopy;
				return dicMap.TryGetValue(cObject, out cCopy) ? cCopy : cObject;
			}
			Type type = value.GetType();
			if (type.IsPrimitive || type.IsEnum || value is string || type.Namespace == "UnityEngine" || nDepth >= m_nMaxDepth)
			{
				return value;
			}
			Array aValues = value as Array;
			if (aValues != null)
			{
				Array aCopy = Array.CreateInstance(type.GetElementType(), aValues.Length);
				for (int i = 0; i < aValues.Length; i++)
				{
					aCopy.SetValue(CloneValue(aValues.GetValue(i), bSerializedOnly, nDepth + 1, dicMap), i);
				}
				return aCopy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList lstCopy = (IList)Activator.CreateInstance(type);
				foreach (object element in (IList)value)
				{
					lstCopy.Add(CloneValue(element, bSerializedOnly, nDepth + 1, dicMap));
				}
				return lstCopy;
			}
			if (!bSerializedOnly)
			{
				IDictionary dicValues = value as IDictionary;
				if (dicValues != null && type.IsGenericType && type.GetConstructor(Type.EmptyTypes) != null)
				{
					IDictionary dicCopy = (IDictionary)Activator.CreateInstance(type);
					foreach (DictionaryEntry entry in dicValues)
					{
						dicCopy[entry.Key] = CloneValue(entry.Value, false, nDepth + 1, dicMap);
					}
					return dicCopy;
				}
				return value;
			}
			// A [Serializable] class or struct of the game: a new one with its fields copied.
			object copy = type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null
				? System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type)
				: Activator.CreateInstance(type, true);
			// Fields are copied by the value's runtime type, so an instance of a derived class
			// held in a base-typed field stays derived, with its extra fields. Unity's serializer
			// copies by the declared field type and would give the base class.
			CopyFields(value, copy, type, true, nDepth + 1, dicMap);
			return copy;
		}
	}
}
