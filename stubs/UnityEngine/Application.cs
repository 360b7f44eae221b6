// Stand-in for UnityEngine.Application (Unity 4): level loading through FrameLoop's scene registry, platform facts the host sets.
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		static readonly string m_strDefaultDataPath = Path.Combine(Path.GetTempPath(), "UnityStandIn");

		static string m_strLoadedLevelName = "";
		static string m_strPersistentDataPath = m_strDefaultDataPath;

		// A folder of this machine that exists, as in Unity.
		public static string persistentDataPath
		{
			get
			{
				Directory.CreateDirectory(m_strPersistentDataPath);
				return m_strPersistentDataPath;
			}
			set { m_strPersistentDataPath = value; }
		}

		public static RuntimePlatform platform { get; set; } = RuntimePlatform.WindowsPlayer;
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;
		public static int targetFrameRate { get; set; } = -1;

		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static bool isLoadingLevel { get { return FrameLoop.IsLoadingLevel; } }
		public static string loadedLevelName { get { return m_strLoadedLevelName; } }

		// Queued: done at the end of the frame.
		public static void LoadLevel(string name)
		{
			FrameLoop.QueueLoad(name, false, false);
		}

		public static void LoadLevelAdditive(string name)
		{
			FrameLoop.QueueLoad(name, true, false);
		}

		// Done at the end of the next frame.
		public static AsyncOperation LoadLevelAsync(string levelName)
		{
			return FrameLoop.QueueLoad(levelName, false, true);
		}

		public static AsyncOperation LoadLevelAdditiveAsync(string levelName)
		{
			return FrameLoop.QueueLoad(levelName, true, true);
		}

		// Stand-in only: the last screenshot asked for (file name, size factor).
		public static string StandInScreenshotName { get; private set; }
		public static int StandInScreenshotSuperSize { get; private set; }

		// Nothing is rendered, so no picture is written; the request is kept.
		public static void CaptureScreenshot(string filename, int superSize)
		{
			StandInScreenshotName = filename;
			StandInScreenshotSuperSize = superSize;
		}

		// Stand-in only: there is no process to end, so the request is kept.
		public static bool StandInQuitRequested { get; private set; }

		public static void Quit()
		{
			Debug.Log("Application.Quit");
			StandInQuitRequested = true;
		}

		internal static void SetLoadedLevel(string strName)
		{
			m_strLoadedLevelName = strName;
		}

		internal static void Reset()
		{
			m_strLoadedLevelName = "";
			StandInScreenshotName = null;
			StandInQuitRequested = false;
			m_strPersistentDataPath = m_strDefaultDataPath;
			platform = RuntimePlatform.WindowsPlayer;
			systemLanguage = SystemLanguage.English;
			backgroundLoadingPriority = ThreadPriority.BelowNormal;
			targetFrameRate = -1;
		}
	}
}
