// Stand-in for UnityEngine.Time (Unity 4): advanced by FrameLoop.Step by FrameLoop.DeltaTime a frame, scaled by timeScale.
namespace UnityEngine
{
	public static class Time
	{
		static float m_fDeltaTime;
		static float m_fTime;
		static float m_fRealtimeSinceStartup;
		static float m_fTimeScale = 1f;
		internal static bool m_bInFixedUpdate;

		// In FixedUpdate it is fixedDeltaTime, as in Unity.
		public static float deltaTime { get { return m_bInFixedUpdate ? fixedDeltaTime : m_fDeltaTime; } }
		public static float smoothDeltaTime { get { return m_fDeltaTime; } }
		public static float time { get { return m_fTime; } }
		public static float realtimeSinceStartup { get { return m_fRealtimeSinceStartup; } }
		public static int frameCount { get { return FrameLoop.FrameCount; } }

		// One fixed step a frame at timeScale 1; none while the time scale is 0.
		public static float fixedDeltaTime { get { return FrameLoop.DeltaTime; } }

		public static float maximumDeltaTime { get { return 1f / 3f; } }

		public static float timeScale
		{
			get { return m_fTimeScale; }
			set { m_fTimeScale = value; }
		}

		internal static void Advance(float fUnscaledDeltaTime)
		{
			m_fDeltaTime = fUnscaledDeltaTime * m_fTimeScale;
			m_fTime += m_fDeltaTime;
			m_fRealtimeSinceStartup += fUnscaledDeltaTime;
		}

		internal static void Reset()
		{
			m_fDeltaTime = 0f;
			m_fTime = 0f;
			m_fRealtimeSinceStartup = 0f;
			m_fTimeScale = 1f;
			m_bInFixedUpdate = false;
		}
	}
}
