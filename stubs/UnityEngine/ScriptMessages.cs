// Stand-in for Unity's script messages: finds a method by name on a MonoBehaviour's classes (public or not) and calls it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class ScriptMessages
	{
		sealed class Receiver
		{
			internal MethodInfo m_cMethod;
			internal Type m_tParameter;
		}

		static Dictionary<Type, Dictionary<string, Receiver[]>> m_dicReceivers = new Dictionary<Type, Dictionary<string, Receiver[]>>();

		// Methods of that name with at most one parameter, the most derived class first.
		static Receiver[] Receivers(Type type, string strName)
		{
			Dictionary<string, Receiver[]> dicByName;
			if (!m_dicReceivers.TryGetValue(type, out dicByName))
			{
				dicByName = new Dictionary<string, Receiver[]>();
				m_dicReceivers[type] = dicByName;
			}
			Receiver[] acReceivers;
			if (!dicByName.TryGetValue(strName, out acReceivers))
			{
				List<Receiver> lstReceivers = new List<Receiver>();
				for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						ParameterInfo[] acParameters = m.GetParameters();
						if (m.Name == strName && !m.IsGenericMethodDefinition && acParameters.Length <= 1)
						{
							Receiver cReceiver = new Receiver();
							cReceiver.m_cMethod = m;
							cReceiver.m_tParameter = acParameters.Length == 1 ? acParameters[0].ParameterType : null;
							lstReceivers.Add(cReceiver);
						}
					}
				}
				acReceivers = lstReceivers.ToArray();
				dicByName[strName] = acReceivers;
			}
			return acReceivers;
		}

		static MethodInfo Choose(Receiver[] acReceivers, object value, out object[] aArgs)
		{
			aArgs = null;
			for (int nPass = 0; nPass < 2; nPass++)
			{
				// A value goes to a method that takes it, else to one without parameters; no value the other way round.
				bool bWithParameter = (value != null) == (nPass == 0);
				foreach (Receiver cReceiver in acReceivers)
				{
					Type tParameter = cReceiver.m_tParameter;
					if (!bWithParameter && tParameter == null)
					{
						return cReceiver.m_cMethod;
					}
					if (bWithParameter && tParameter != null && (value == null || tParameter.IsInstanceOfType(value)))
					{
						aArgs = new object[] { value == null && tParameter.IsValueType ? Activator.CreateInstance(tParameter) : value };
						return cReceiver.m_cMethod;
					}
				}
			}
			return null;
		}

		// Calls the message; an exception is logged, as Unity does.
		internal static object Invoke(MonoBehaviour cBehaviour, string strName, object value, out bool bFound)
		{
			object[] aArgs;
			MethodInfo cMethod = Choose(Receivers(cBehaviour.GetType(), strName), value, out aArgs);
			bFound = cMethod != null;
			if (cMethod == null)
			{
				return null;
			}
			try
			{
				return cMethod.Invoke(cBehaviour, aArgs);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		// As Invoke; a returned IEnumerator is started as a coroutine.
		internal static void Call(MonoBehaviour cBehaviour, string strName, object value, out bool bFound)
		{
			IEnumerator routine = Invoke(cBehaviour, strName, value, out bFound) as IEnumerator;
			if (routine != null)
			{
				FrameLoop.StartCoroutine(cBehaviour, routine, null);
			}
		}

		internal static void Call(MonoBehaviour cBehaviour, string strName, object value = null)
		{
			bool bFound;
			Call(cBehaviour, strName, value, out bFound);
		}

		// Every MonoBehaviour of an active scene GameObject, enabled or not.
		internal static void Send(GameObject cGO, string strName, object value, SendMessageOptions options)
		{
			bool bReceived = false;
			if (cGO.activeInHierarchy && !cGO.IsAsset)
			{
				foreach (Component cComponent in cGO.m_lstComponents.ToArray())
				{
					MonoBehaviour cBehaviour = cComponent as MonoBehaviour;
					if ((object)cBehaviour != null && !cBehaviour.m_bDestroyed)
					{
						bool bFound;
						Call(cBehaviour, strName, value, out bFound);
						bReceived |= bFound;
					}
				}
			}
			if (!bReceived && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + strName + " has no receiver!");
			}
		}

		internal static void Broadcast(GameObject cGO, string strName, object value, SendMessageOptions options)
		{
			List<Component> lstBehaviours = new List<Component>();
			if (!cGO.IsAsset)
			{
				cGO.CollectComponents(typeof(MonoBehaviour), true, false, lstBehaviours);
			}
			bool bReceived = false;
			foreach (MonoBehaviour cBehaviour in lstBehaviours)
			{
				if (!cBehaviour.m_bDestroyed)
				{
					bool bFound;
					Call(cBehaviour, strName, value, out bFound);
					bReceived |= bFound;
				}
			}
			if (!bReceived && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("BroadcastMessage " + strName + " has no receiver!");
			}
		}
	}
}
