// Stand-in for UnityEngine.AndroidJNI (Unity 4) and the game's Android activity behind it: no Java VM; classes, methods and strings get handles, and the activity's methods do nothing, except that showDialog is answered at once with its first button, sent to the named object's method as UnitySendMessage sends a tap.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AndroidJNI
	{
		static List<string> m_lstRefs = new List<string> { null };

		static IntPtr Ref(string str)
		{
			m_lstRefs.Add(str);
			return (IntPtr)(m_lstRefs.Count - 1);
		}

		static string Str(IntPtr handle)
		{
			int nIndex = (int)handle;
			return nIndex > 0 && nIndex < m_lstRefs.Count ? m_lstRefs[nIndex] : null;
		}

		public static IntPtr FindClass(string name) { return Ref(name); }
		public static IntPtr GetStaticMethodID(IntPtr clazz, string name, string sig) { return Ref(name); }
		public static IntPtr NewStringUTF(string bytes) { return Ref(bytes); }

		public static void DeleteLocalRef(IntPtr obj)
		{
			int nIndex = (int)obj;
			if (nIndex > 0 && nIndex < m_lstRefs.Count)
			{
				m_lstRefs[nIndex] = null;
			}
		}

		public static void CallStaticVoidMethod(IntPtr clazz, IntPtr methodID, jvalue[] args)
		{
			if (Str(methodID) != "showDialog")
			{
				return;
			}
			GameObject cTarget = GameObject.Find(Str(args[0].l) ?? "");
			string strMethod = Str(args[1].l);
			if (cTarget != null && strMethod != null)
			{
				cTarget.SendMessage(strMethod, "0", SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
