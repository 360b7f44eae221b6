// Stand-in for UnityEngine.MonoBehaviour (Unity 4): the game's scripts; FrameLoop sends their messages and runs their coroutines.
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_bAwoken;
		internal bool m_bStarted;
		internal bool m_bOnEnableSent;

		public bool useGUILayout { get; set; }

		public MonoBehaviour()
		{
			useGUILayout = true;
		}

		// Runs the routine up to its first yield now; the rest runs in the frame loop.
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return FrameLoop.StartCoroutine(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			bool bFound;
			IEnumerator routine = ScriptMessages.Invoke(this, methodName, null, out bFound) as IEnumerator;
			if (routine == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return FrameLoop.StartCoroutine(this, routine, methodName);
		}

		public void StopCoroutine(string methodName)
		{
			FrameLoop.StopCoroutines(this, methodName);
		}

		public void StopAllCoroutines()
		{
			FrameLoop.StopCoroutines(this, null);
		}
	}
}
