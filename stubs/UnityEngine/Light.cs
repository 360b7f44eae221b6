// Stand-in for UnityEngine.Light and UnityEngine.Projector (Unity 4): they keep their settings and light nothing.
namespace UnityEngine
{
	public class Light : Behaviour
	{
		public Color color { get; set; } = Color.white;
		public float intensity { get; set; } = 1f;
	}

	public class Projector : Behaviour
	{
	}
}
