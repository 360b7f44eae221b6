// Stand-in for UnityEngine.PlayerPrefs (Unity 4): values kept in memory for the run.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, float> m_dicFloats = new Dictionary<string, float>();

		public static void SetFloat(string key, float value)
		{
			m_dicFloats[key] = value;
		}

		internal static void Reset()
		{
			m_dicFloats.Clear();
		}
	}
}
