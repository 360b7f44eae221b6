// Stand-in for NGUI's EventDelegate (Tasharen NGUI): a method of a MonoBehaviour, called by name; serialized, so an instantiated copy keeps its lists.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate
{
	[SerializeField]
	MonoBehaviour m_cTarget;
	[SerializeField]
	string m_strMethodName;

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		m_cTarget = target;
		m_strMethodName = methodName;
	}

	/// <summary>
	/// Calls the target's parameterless method of that name, public or not, declared on its class or a base class.
	/// A destroyed target or a missing method does nothing.
	/// </summary>
	public void Execute()
	{
		if (m_cTarget == null || string.IsNullOrEmpty(m_strMethodName))
		{
			return;
		}
		for (Type t = m_cTarget.GetType(); t != null; t = t.BaseType)
		{
			MethodInfo method = t.GetMethod(m_strMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			if (method != null)
			{
				method.Invoke(m_cTarget, null);
				return;
			}
		}
	}

	/// <summary>
	/// Runs a copy of the list, so a delegate may add or remove entries while it runs.
	/// </summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null)
		{
			return;
		}
		EventDelegate[] delegates = list.ToArray();
		for (int i = 0; i < delegates.Length; i++)
		{
			if (delegates[i] != null)
			{
				delegates[i].Execute();
			}
		}
	}

	public override bool Equals(object obj)
	{
		EventDelegate other = obj as EventDelegate;
		return other != null && ReferenceEquals(other.m_cTarget, m_cTarget) && other.m_strMethodName == m_strMethodName;
	}

	public override int GetHashCode()
	{
		return m_strMethodName == null ? 0 : m_strMethodName.GetHashCode();
	}
}
