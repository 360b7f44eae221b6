// Stand-in for UnityEngine.Debug (Unity 4): logs go to the console.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		// A player build is not a development build; the host or a test may set it.
		public static bool isDebugBuild { get; set; }

		public static void Log(object message)
		{
			Console.WriteLine(message);
		}

		public static void LogWarning(object message)
		{
			Console.Error.WriteLine(message);
		}

		public static void LogError(object message)
		{
			Console.Error.WriteLine(message);
		}

		public static void LogException(Exception exception)
		{
			Console.Error.WriteLine(exception);
		}

		// Pauses the editor; there is none.
		public static void Break()
		{
		}
	}
}
