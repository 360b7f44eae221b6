// Stand-in for UnityEngine.Input (Unity 4): keys, axes and the mouse position are set by the host or a test.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static HashSet<KeyCode> m_setKeysHeld = new HashSet<KeyCode>();
		static HashSet<KeyCode> m_setKeysThisFrame = new HashSet<KeyCode>();
		static HashSet<KeyCode> m_setKeysLastFrame = new HashSet<KeyCode>();
		static Dictionary<string, float> m_dicAxes = new Dictionary<string, float>();
		static string[] m_astrJoystickNames = new string[0];

		public static Vector3 mousePosition { get; set; }

		// Stand-in only: holds or releases a key; it reads as pressed from the next frame on.
		public static void SetKey(KeyCode key, bool down)
		{
			if (down)
			{
				m_setKeysHeld.Add(key);
			}
			else
			{
				m_setKeysHeld.Remove(key);
			}
		}

		// Stand-in only: the value GetAxis gives.
		public static void SetAxis(string name, float value)
		{
			m_dicAxes[name] = value;
		}

		// Stand-in only: the joysticks GetJoystickNames names (none at first).
		public static void SetJoystickNames(string[] names)
		{
			m_astrJoystickNames = names;
		}

		public static string[] GetJoystickNames()
		{
			return (string[])m_astrJoystickNames.Clone();
		}

		public static bool GetKey(KeyCode key)
		{
			return m_setKeysThisFrame.Contains(key);
		}

		public static bool GetKey(string name)
		{
			return GetKey(KeyFromName(name));
		}

		// Only in the first frame the key is down.
		public static bool GetKeyDown(KeyCode key)
		{
			return m_setKeysThisFrame.Contains(key) && !m_setKeysLastFrame.Contains(key);
		}

		public static bool GetKeyDown(string name)
		{
			return GetKeyDown(KeyFromName(name));
		}

		// No virtual button is ever held: nothing here sets one (the project's input settings name them).
		public static bool GetButton(string buttonName)
		{
			return false;
		}

		public static float GetAxis(string axisName)
		{
			float fValue;
			return m_dicAxes.TryGetValue(axisName, out fValue) ? fValue : 0f;
		}

		// Unity's key names: "1" is Alpha1, else the KeyCode's name in lower case.
		static KeyCode KeyFromName(string name)
		{
			KeyCode key;
			if (name.Length == 1 && char.IsDigit(name[0]))
			{
				return KeyCode.Alpha0 + (name[0] - '0');
			}
			if (!char.IsDigit(name[0]) && Enum.TryParse(name, true, out key))
			{
				return key;
			}
			throw new ArgumentException("Input Key named: " + name + " is unknown");
		}

		// Called by FrameLoop.Step at the start of a frame: what is held now is this frame's state.
		internal static void NextFrame()
		{
			HashSet<KeyCode> setKeys = m_setKeysLastFrame;
			m_setKeysLastFrame = m_setKeysThisFrame;
			m_setKeysThisFrame = setKeys;
			m_setKeysThisFrame.Clear();
			m_setKeysThisFrame.UnionWith(m_setKeysHeld);
		}

		internal static void Reset()
		{
			m_setKeysHeld.Clear();
			m_setKeysThisFrame.Clear();
			m_setKeysLastFrame.Clear();
			m_dicAxes.Clear();
			m_astrJoystickNames = new string[0];
			mousePosition = Vector3.zero;
		}
	}
}
