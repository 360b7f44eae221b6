// Stand-in for UnityEngine.Screen (Unity 4): a screen size that the host or a test may set (default 1280x720); SetResolution sets it.
namespace UnityEngine
{
	public sealed class Screen
	{
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
		public static bool showCursor { get; set; } = true;

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
		}

		internal static void Reset()
		{
			width = 1280;
			height = 720;
			showCursor = true;
		}
	}
}
