// Stand-in for UnityEngine.RenderSettings, QualitySettings and LightmapSettings (Unity 4): the values are kept and given back; nothing is rendered. Defaults are Unity's.
namespace UnityEngine
{
	public enum FogMode
	{
		Linear = 1,
		Exponential = 2,
		ExponentialSquared = 3,
	}

	public enum BlendWeights
	{
		OneBone = 1,
		FourBones = 4,
	}

	public sealed class RenderSettings : Object
	{
		public static bool fog { get; set; }
		public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
		public static Color fogColor { get; set; } = new Color(0.5f, 0.5f, 0.5f, 1f);
		public static float fogDensity { get; set; } = 0.01f;
		public static float fogStartDistance { get; set; } = 0f;
		public static float fogEndDistance { get; set; } = 300f;
		public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
		public static float haloStrength { get; set; } = 0.5f;
		public static float flareStrength { get; set; } = 1f;
		public static Material skybox { get; set; }
	}

	public sealed class QualitySettings : Object
	{
		public static BlendWeights blendWeights { get; set; } = BlendWeights.FourBones;
		public static float lodBias { get; set; } = 1f;
		public static float shadowDistance { get; set; } = 150f;
		public static int vSyncCount { get; set; } = 1;
	}

	/// <summary>
	/// Empty in this stub, unlike Unity 4's LightmapData, which holds the lightmapFar and
	/// lightmapNear textures.
	/// </summary>
	public sealed class LightmapData
	{
	}

	public sealed class LightmapSettings : Object
	{
		public static LightmapData[] lightmaps { get; set; } = new LightmapData[0];
	}
}
